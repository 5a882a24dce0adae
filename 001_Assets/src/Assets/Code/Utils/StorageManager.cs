using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public static class StorageManager
{
	private static string GetPath(string file)
	{
		return Path.Combine(Application.persistentDataPath, file);
	}

	public static byte[] Read(string path)
	{
		string fullPath = GetPath(path);
		return File.Exists(fullPath) ? File.ReadAllBytes(fullPath) : null;
	}

	public static object ReadXml(string file, Type type)
	{
		string path = GetPath(file);
		if (!File.Exists(path))
		{
			return null;
		}
		using (FileStream stream = File.OpenRead(path))
		{
			return new XmlSerializer(type).Deserialize(stream);
		}
	}

	public static void WriteXml(string file, object obj)
	{
		string path = GetPath(file);
		string temp = path + ".tmp";
		using (FileStream stream = File.Create(temp))
		{
			new XmlSerializer(obj.GetType()).Serialize(stream, obj);
		}
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		File.Move(temp, path);
	}
}
