// Stand-in for UnityEngine.GameObject (Unity engine): a named, tagged object holding components and a place in the transform hierarchy;
// as in Unity 3, whose API the game uses (active, SetActiveRecursively), an object's own active flag decides, not its parents'.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool isAsset;
		internal bool keepOnLoad;
		Transform _transform;

		public int layer;
		public bool isStatic;
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			_transform = new Transform();
			Attach(_transform);
			EngineHost.objects.Add(this);
		}

		public Transform transform { get { return _transform; } }

		public GameObject gameObject { get { return this; } }

		public bool active
		{
			get { return ActiveInHierarchy; }
			set { EngineHost.SetActive(this, value, false); }
		}

		public void SetActiveRecursively(bool state)
		{
			EngineHost.SetActive(this, state, true);
		}

		internal bool ActiveInHierarchy
		{
			get { return !destroyed && !isAsset && activeSelf; }
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public Animation animation { get { return GetComponent<Animation>(); } }

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
			{
				for (Type t = c.GetType(); t != null; t = t.BaseType)
				{
					if (t.Name == type)
						return c;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			CollectInChildren(this, found);
			return found.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, List<T> found)
		{
			if (!go.activeSelf)
				return;
			foreach (Component c in go.components)
			{
				if (c is T)
					found.Add((T)(object)c);
			}
			foreach (Transform child in go._transform.children)
				CollectInChildren(child.go, found);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			foreach (RequireComponent a in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (a.m_Type0 != null && GetComponent(a.m_Type0) == null)
					AddComponent(a.m_Type0);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			EngineHost.Added(c);
			return c;
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public void SendMessage(string methodName)
		{
			EngineHost.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			EngineHost.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			EngineHost.Send(this, methodName, null, false, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			EngineHost.Send(this, methodName, value, true, options);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineHost.objects)
			{
				if (go.ActiveInHierarchy && EngineHost.Matches(go, name))
					return go;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineHost.objects)
			{
				if (go.ActiveInHierarchy && go.tag == tag)
					return go;
			}
			return null;
		}
	}
}
