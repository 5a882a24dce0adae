// Stand-in host of the Unity engine (not a Unity type): the player loop, life cycle, messages, cloning, destruction and
// scene loading, with the calls the start program and tests use to drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class EngineHost
	{
		public const float FrameStep = 1f / 30f;

		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static bool InternetReachable = true;
		public static bool QuitRequested { get; internal set; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		internal static int frame;
		internal static bool endPhase;
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, double>> delayedDestroys = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> levels = new List<string>();
		static readonly List<KeyValuePair<string, bool>> pendingLoads = new List<KeyValuePair<string, bool>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		static int building;
		static bool inFrame;

		public static void Frame()
		{
			inFrame = true;
			endPhase = false;
			RunStarts();
			Broadcast("FixedUpdate", null, false, true);
			Broadcast("Update", null, false, true);
			RunCoroutines();
			foreach (GameObject go in objects.ToArray())
			{
				foreach (Component c in go.components.ToArray())
				{
					Animation a = c as Animation;
					if (a != null && a.enabled && go.ActiveInHierarchy)
						a.Tick(Time.deltaTime);
				}
			}
			RunStarts();
			Broadcast("LateUpdate", null, false, true);
			RunStarts();
			endPhase = true;
			RunCoroutines();
			endPhase = false;
			for (int i = 0; i < delayedDestroys.Count; i++)
			{
				if (delayedDestroys[i].Value <= Time.now)
				{
					destroyQueue.Add(delayedDestroys[i].Key);
					delayedDestroys.RemoveAt(i--);
				}
			}
			Object[] queued = destroyQueue.ToArray();
			destroyQueue.Clear();
			foreach (Object o in queued)
				DestroyNow(o);
			RunLoads();
			Time.Advance(FrameStep);
			frame++;
			inFrame = false;
		}

		public static void RegisterScene(string name, Action builder)
		{
			scenes[name] = builder;
			if (!levels.Contains(name))
				levels.Add(name);
		}

		public static void RegisterPrefab(string path, GameObject prefab)
		{
			MakeAsset(prefab);
			prefabs[path] = prefab;
		}

		public static void RegisterAsset(string path, Object asset)
		{
			assets[path] = asset;
		}

		internal static void MakeAsset(GameObject go)
		{
			if (go.transform.parentT != null)
				go.transform.parentT.children.Remove(go.transform);
			go.transform.parentT = null;
			List<GameObject> tree = new List<GameObject>();
			Collect(go, tree);
			foreach (GameObject g in tree)
			{
				g.isAsset = true;
				objects.Remove(g);
			}
		}

		public static void Build(Action builder)
		{
			building++;
			try
			{
				builder();
			}
			finally
			{
				building--;
			}
			if (building == 0)
			{
				foreach (GameObject go in objects.ToArray())
				{
					if (go.transform.parentT == null)
						WakeTree(go);
				}
			}
		}

		// Whether the object's name, and its parents' names before it, end with the path (names joined by '/'; a
		// leading '/' reaches up to a root), as GameObject.Find takes it.
		public static bool Matches(GameObject go, string path)
		{
			string[] parts = path.Split('/');
			if (go.name != parts[parts.Length - 1])
				return false;
			Transform t = go.transform;
			for (int i = parts.Length - 2; i >= 0 && parts[i].Length > 0; i--)
			{
				t = t.parentT;
				if (t == null || t.name != parts[i])
					return false;
			}
			return !path.StartsWith("/") || t.parentT == null;
		}

		public static void Pause(bool paused)
		{
			Broadcast("OnApplicationPause", paused, true, false);
		}

		public static void Quit()
		{
			Broadcast("OnApplicationQuit", null, false, false);
		}

		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.transform.parentT == null)
					DestroyNow(go);
			}
			foreach (GameObject go in prefabs.Values)
			{
				List<GameObject> tree = new List<GameObject>();
				Collect(go, tree);
				foreach (GameObject g in tree)
					MarkDestroyed(g);
			}
			objects.Clear();
			prefabs.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			delayedDestroys.Clear();
			scenes.Clear();
			levels.Clear();
			pendingLoads.Clear();
			Exceptions.Clear();
			Resources.Clear();
			PlayerPrefs.Clear();
			Time.Reset();
			Random.seed = 0;
			Input.Reset();
			frame = 0;
			building = 0;
			inFrame = false;
			endPhase = false;
			InternetReachable = true;
			QuitRequested = false;
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components)
				c.destroyed = true;
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Console.WriteLine("Exception: " + e);
		}

		internal static void RequestLoad(string name, bool additive)
		{
			pendingLoads.Add(new KeyValuePair<string, bool>(name, additive));
			if (!inFrame)
				RunLoads();
		}

		static void RunLoads()
		{
			while (pendingLoads.Count > 0)
			{
				KeyValuePair<string, bool> load = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				if (!load.Value)
				{
					foreach (GameObject go in objects.ToArray())
					{
						if (go.transform.parentT == null && !go.keepOnLoad)
							DestroyNow(go);
					}
				}
				Action builder;
				if (scenes.TryGetValue(load.Key, out builder))
					Build(builder);
				if (!levels.Contains(load.Key))
					levels.Add(load.Key);
				Broadcast("OnLevelWasLoaded", levels.IndexOf(load.Key), true, false);
			}
		}

		static void Collect(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.children)
				Collect(child.go, tree);
		}

		static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (GameObject go in objects.ToArray())
				{
					foreach (Component c in go.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb == null || mb.started || !mb.awoken || !mb.enabled || mb.destroyed || !go.ActiveInHierarchy)
							continue;
						mb.started = true;
						any = true;
						Call(mb, "Start", null, false);
					}
				}
			}
		}

		static void Broadcast(string method, object arg, bool hasArg, bool update)
		{
			foreach (GameObject go in objects.ToArray())
			{
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed || !mb.awoken || !go.ActiveInHierarchy)
						continue;
					if (!update || mb.started && mb.enabled)
						Call(mb, method, arg, hasArg);
				}
			}
		}

		internal static void Send(GameObject go, string method, object value, bool hasArg, SendMessageOptions options)
		{
			if (!go.ActiveInHierarchy)
				return;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed && Call(mb, method, value, hasArg))
					received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		internal static bool Call(MonoBehaviour mb, string method, object arg, bool hasArg)
		{
			MethodInfo m = FindMethod(mb.GetType(), method, hasArg, arg);
			if (m == null)
				return false;
			try
			{
				object[] args = m.GetParameters().Length == 1 ? new object[] { arg } : null;
				IEnumerator routine = m.Invoke(mb, args) as IEnumerator;
				if (routine != null)
					StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Report(e);
			}
			return true;
		}

		internal static MethodInfo FindMethod(Type type, string name, bool hasArg, object arg = null)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!methods.TryGetValue(type, out byName))
				methods[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] found;
			if (!byName.TryGetValue(name, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
							list.Add(m);
					}
				}
				byName[name] = found = list.ToArray();
			}
			MethodInfo fallback = null;
			foreach (MethodInfo m in found)
			{
				if (m.GetParameters().Length == (hasArg ? 1 : 0) && (arg == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
					return m;
				if (hasArg && fallback == null)
					fallback = m;
			}
			return fallback;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.ActiveInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine);
			co.Resume();
			if (!co.done)
				coroutines.Add(co);
			return co;
		}

		internal static int YieldFrame
		{
			get { return inFrame ? frame : frame - 1; }
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (!co.owner)
					co.done = true;
				else if (!co.done && co.Ready(endPhase))
					co.Resume();
			}
			coroutines.RemoveAll(co => co.done);
		}

		static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines)
			{
				if (ReferenceEquals(co.owner, owner))
					co.done = true;
			}
		}

		internal static void Added(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b != null && building == 0 && c.go.ActiveInHierarchy)
				Wake(b);
		}

		static void Wake(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.destroyed)
				return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake", null, false);
			}
			if (mb.enabled && !mb.enableSent && !mb.destroyed && mb.go.ActiveInHierarchy)
			{
				mb.enableSent = true;
				Call(mb, "OnEnable", null, false);
			}
		}

		static void Sleep(Behaviour b, bool stopCoroutines)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null)
				return;
			if (stopCoroutines)
				StopCoroutines(mb);
			if (mb.enableSent)
			{
				mb.enableSent = false;
				Call(mb, "OnDisable", null, false);
			}
		}

		static void WakeTree(GameObject go)
		{
			if (!go.ActiveInHierarchy)
				return;
			foreach (Component c in go.components.ToArray())
			{
				if (c is Behaviour)
					Wake((Behaviour)c);
			}
			foreach (Transform child in go.transform.children.ToArray())
				WakeTree(child.go);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.go == null || !b.awoken || building > 0 || !b.go.ActiveInHierarchy)
				return;
			if (b.enabled)
				Wake(b);
			else
				Sleep(b, false);
		}

		internal static void SetActive(GameObject go, bool value, bool recursive)
		{
			List<GameObject> tree = new List<GameObject>();
			Collect(go, tree);
			bool[] before = Activity(tree);
			if (recursive)
			{
				foreach (GameObject g in tree)
					g.activeSelf = value;
			}
			else
				go.activeSelf = value;
			ApplyActivity(tree, before);
		}

		internal static void SetParent(Transform t, Transform parent)
		{
			for (Transform p = parent; p != null; p = p.parentT)
			{
				if (ReferenceEquals(p, t))
				{
					Debug.LogError("Can't make a transform a child of itself.");
					return;
				}
			}
			List<GameObject> tree = new List<GameObject>();
			Collect(t.go, tree);
			bool[] before = Activity(tree);
			t.Reparent(parent);
			ApplyActivity(tree, before);
		}

		static bool[] Activity(List<GameObject> tree)
		{
			bool[] active = new bool[tree.Count];
			for (int i = 0; i < tree.Count; i++)
				active[i] = tree[i].ActiveInHierarchy;
			return active;
		}

		static void ApplyActivity(List<GameObject> tree, bool[] before)
		{
			for (int i = 0; i < tree.Count; i++)
			{
				bool now = tree[i].ActiveInHierarchy;
				if (now == before[i])
					continue;
				foreach (Component c in tree[i].components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b == null)
						continue;
					if (!now)
						Sleep(b, true);
					else if (building == 0)
						Wake(b);
				}
			}
		}

		internal static void DestroyLater(Object o, float delay)
		{
			if (!o)
				return;
			if (delay > 0f)
				delayedDestroys.Add(new KeyValuePair<Object, double>(o, Time.now + delay));
			else if (!destroyQueue.Contains(o))
				destroyQueue.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (!o)
				return;
			GameObject go = o as GameObject;
			Component component = o as Component;
			if (go != null)
			{
				List<GameObject> tree = new List<GameObject>();
				Collect(go, tree);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components.ToArray())
					{
						if (c is Behaviour)
							Sleep((Behaviour)c, true);
					}
				}
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb.awoken && !mb.destroyed)
							Call(mb, "OnDestroy", null, false);
					}
				}
				if (go.transform.parentT != null)
					go.transform.parentT.children.Remove(go.transform);
				foreach (GameObject g in tree)
				{
					MarkDestroyed(g);
					objects.Remove(g);
				}
			}
			else if (component != null)
			{
				if (component is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + component.name + "'.");
					return;
				}
				if (component is Behaviour)
					Sleep((Behaviour)component, true);
				MonoBehaviour mb = component as MonoBehaviour;
				if (mb != null && mb.awoken)
					Call(mb, "OnDestroy", null, false);
				component.go.components.Remove(component);
				component.destroyed = true;
			}
			else
				o.destroyed = true;
		}

		internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			Component source = original as Component;
			GameObject sourceGo = source != null ? source.go : original as GameObject;
			if (sourceGo == null)
			{
				Object copy = original.CloneMemberwise();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(sourceGo, null, map);
			root.name = sourceGo.name + "(Clone)";
			root.transform.localPosition = placed ? position : sourceGo.transform.position;
			root.transform.localRotation = placed ? rotation : sourceGo.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map, 0);
			}
			if (building == 0)
				WakeTree(root);
			return source != null ? map[source] : root;
		}

		static GameObject CloneTree(GameObject source, GameObject parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.activeSelf = source.activeSelf;
			go.tag = source.tag;
			go.layer = source.layer;
			go.isStatic = source.isStatic;
			go.hideFlags = source.hideFlags;
			map[source] = go;
			map[source.transform] = go.transform;
			if (parent != null)
			{
				go.transform.parentT = parent.transform;
				parent.transform.children.Add(go.transform);
			}
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour)
					((Behaviour)copy).enabledSelf = ((Behaviour)c).enabledSelf;
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
				CloneTree(child.go, go, map);
			return go;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool standIn = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (standIn ? typeof(Delegate).IsAssignableFrom(f.FieldType) : !IsSerialized(f))
						continue;
					f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
				}
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
				return null;
			Object o = value as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = value.GetType();
			if (t.IsValueType || value is string || depth > 7)
				return value;
			Array array = value as Array;
			if (array != null)
			{
				if (array.Rank != 1)
					return value;
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (IsList(t))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}
			if (IsSerializableClass(t))
			{
				object copy = NewInstance(t);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return value;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized)
				return false;
			if (!f.IsPublic)
			{
				bool marked = false;
				foreach (object a in f.GetCustomAttributes(false))
					marked |= a.GetType().Name.StartsWith("SerializeField");
				if (!marked)
					return false;
			}
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (IsList(t))
				return IsSerializableType(t.GetGenericArguments()[0]);
			return IsSerializableClass(t);
		}

		internal static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		internal static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		internal static object NewInstance(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
