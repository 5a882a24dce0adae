// Stand-in for UnityEngine.Resources (Unity engine): a text file under a Resources folder of the project (or one the host added)
// as a TextAsset, else an asset or a prefab the host registered, else a blank placeholder of the asked type; a placeholder prefab is named
// after the path's last part and carries the MonoBehaviour class of that name, if any, with blank placeholders in its serialised fields
// (a field of a type the class requires on its GameObject points at that component).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Resources
	{
		const int PlaceholderDepth = 3;
		static readonly string[] TextExtensions = { ".txt", ".bytes", ".xml", ".json", ".csv", ".html", ".htm", ".yaml" };
		static readonly Dictionary<string, TextAsset> _files = new Dictionary<string, TextAsset>();
		static readonly Dictionary<string, GameObject> _placeholders = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> _scripts = new Dictionary<string, Type>();
		static List<string> _projectFolders;

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			TextAsset text = LoadFile(path);
			if (text != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				return text;
			Object registered;
			if (EngineHost.assets.TryGetValue(path, out registered) && systemTypeInstance.IsInstanceOfType(registered))
				return registered;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			bool component = typeof(Component).IsAssignableFrom(systemTypeInstance);
			if (component || systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
			{
				GameObject prefab;
				if (!EngineHost.prefabs.TryGetValue(path, out prefab) && !_placeholders.TryGetValue(path, out prefab))
					_placeholders[path] = prefab = Placeholder(name);
				return component ? prefab.GetComponent(systemTypeInstance) : prefab;
			}
			string key = path + "|" + systemTypeInstance.FullName;
			Object asset;
			if (!_assets.TryGetValue(key, out asset))
			{
				ConstructorInfo blank = systemTypeInstance.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (blank != null && typeof(Object).IsAssignableFrom(systemTypeInstance) && !systemTypeInstance.IsAbstract)
				{
					asset = (Object)blank.Invoke(null);
					asset.name = name;
				}
				_assets[key] = asset;
			}
			return asset;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static void UnloadUnusedAssets()
		{
		}

		internal static void Clear()
		{
			foreach (GameObject go in _placeholders.Values)
				go.destroyed = true;
			_placeholders.Clear();
			_assets.Clear();
			_files.Clear();
		}

		static TextAsset LoadFile(string path)
		{
			TextAsset asset;
			if (_files.TryGetValue(path, out asset))
				return asset;
			foreach (string folder in ProjectFolders())
			{
				foreach (string extension in TextExtensions)
				{
					string file = Path.Combine(folder, path + extension);
					if (asset == null && File.Exists(file))
						asset = new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
				}
			}
			_files[path] = asset;
			return asset;
		}

		static List<string> ProjectFolders()
		{
			if (_projectFolders != null)
				return _projectFolders;
			_projectFolders = new List<string>();
			string root = FindRoot(AppContext.BaseDirectory) ?? FindRoot(Directory.GetCurrentDirectory());
			if (root == null)
				return _projectFolders;
			foreach (string tree in new string[] { "001_Assets/src", "002_Android/src" })
			{
				string dir = Path.Combine(root, tree);
				if (Directory.Exists(dir))
					_projectFolders.AddRange(Directory.GetDirectories(dir, "Resources", SearchOption.AllDirectories));
			}
			_projectFolders.Sort(StringComparer.Ordinal);
			return _projectFolders;
		}

		static string FindRoot(string dir)
		{
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				if (File.Exists(Path.Combine(d.FullName, "Game.csproj")))
					return d.FullName;
			}
			return null;
		}

		static GameObject Placeholder(string name)
		{
			GameObject go = new GameObject(name);
			EngineHost.MakeAsset(go);
			Type script = Script(name);
			if (script != null)
				Fill(go.AddComponent(script), go, 0);
			return go;
		}

		static GameObject Child(GameObject parent, string name)
		{
			GameObject child = new GameObject(name);
			EngineHost.MakeAsset(child);
			child.transform.parentT = parent.transform;
			parent.transform.children.Add(child.transform);
			return child;
		}

		static void Fill(object target, GameObject owner, int depth)
		{
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!EngineHost.IsSerialized(f))
						continue;
					Type type = f.FieldType;
					object value = f.GetValue(target);
					if (typeof(Object).IsAssignableFrom(type))
					{
						if ((Object)value || depth >= PlaceholderDepth)
							continue;
						if (type == typeof(GameObject))
							f.SetValue(target, Child(owner, f.Name));
						else if (Requires(target, type))
							f.SetValue(target, owner.GetComponent(type));
						else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
						{
							GameObject child = Child(owner, f.Name);
							Component c = type == typeof(Transform) ? child.transform : child.GetComponent(type) ?? child.AddComponent(type);
							if (c is MonoBehaviour)
								Fill(c, child, depth + 1);
							f.SetValue(target, c);
						}
					}
					else if (value != null)
					{
						if (EngineHost.IsSerializableClass(type) && depth < PlaceholderDepth)
							Fill(value, owner, depth + 1);
					}
					else if (type == typeof(string))
						f.SetValue(target, "");
					else if (type.IsArray)
						f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
					else if (EngineHost.IsList(type))
						f.SetValue(target, Activator.CreateInstance(type));
					else if (EngineHost.IsSerializableClass(type) && depth < PlaceholderDepth)
					{
						object instance = EngineHost.NewInstance(type);
						Fill(instance, owner, depth + 1);
						f.SetValue(target, instance);
					}
				}
			}
		}

		static bool Requires(object target, Type type)
		{
			foreach (RequireComponent a in target.GetType().GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (type.IsAssignableFrom(a.m_Type0))
					return true;
			}
			return false;
		}

		static Type Script(string name)
		{
			Type found;
			if (_scripts.TryGetValue(name, out found))
				return found;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (found == null && t != null && t.Name == name && t.IsSubclassOf(typeof(MonoBehaviour)) && !t.IsAbstract && !t.IsGenericTypeDefinition)
						found = t;
				}
			}
			_scripts[name] = found;
			return found;
		}
	}
}
