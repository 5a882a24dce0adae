// Stand-in for UnityEngine.Object (Unity engine): the base of engine objects; equals null once destroyed; create, clone, destroy and find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public string name
		{
			get
			{
				Component c = this as Component;
				return c != null && c.go != null ? c.go._name : _name;
			}
			set
			{
				Component c = this as Component;
				if (c != null && c.go != null)
					c.go._name = value;
				else
					_name = value;
			}
		}

		public HideFlags hideFlags { get; set; }

		public static Object Instantiate(Object original)
		{
			return EngineHost.Clone(original, false, default(Vector3), default(Quaternion));
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return EngineHost.Clone(original, true, position, rotation);
		}

		public static void Destroy(Object obj)
		{
			EngineHost.DestroyLater(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			EngineHost.DestroyLater(obj, t);
		}

		public static void DestroyObject(Object obj)
		{
			EngineHost.DestroyLater(obj, 0f);
		}

		public static void DestroyObject(Object obj, float t)
		{
			EngineHost.DestroyLater(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			EngineHost.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (target is Component)
				go = ((Component)target).gameObject;
			if (go)
				go.transform.Root.go.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineHost.objects.ToArray())
			{
				if (!go.ActiveInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c))
						found.Add(c);
				}
			}
			Object[] result = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, found.Count) : new Object[found.Count];
			found.CopyTo(result);
			return result;
		}

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a;
			bool bNull = !b;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
				return false;
			return this == (Object)other;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		internal Object CloneMemberwise()
		{
			return (Object)MemberwiseClone();
		}
	}
}
