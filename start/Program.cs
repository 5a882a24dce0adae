using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// The host: boots the game, then plays the player's lines from standard input (frames N, tap NAME [X], hold NAME,
// type NAME TEXT, key NAME, alert N, pause, resume, network on|off, look; NAME#N is the Nth control of that name);
// the end of input sends the app to the background and quits it, as the OS would.
public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Boot();
		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
			Run(line);
		if (!EngineHost.QuitRequested)
		{
			EngineHost.Pause(true);
			EngineHost.Quit();
		}
		return 0;
	}

	public static void Run(string line)
	{
		string[] words = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 2 && words[0] == "frames")
		{
			for (int i = int.Parse(words[1]); i > 0 && !EngineHost.QuitRequested; i--)
				EngineHost.Frame();
			return;
		}
		if (words.Length == 0)
			return;
		IUIObject control = words.Length > 1 ? Control(words[1]) : null;
		UITextField field = control as UITextField;
		GameObject touched = words.Length > 1 && control == null ? GameObject.Find(words[1]) : null;
		if (words.Length == 1 && (words[0] == "pause" || words[0] == "resume"))
			EngineHost.Pause(words[0] == "pause");
		else if (words.Length == 1 && words[0] == "look")
			Look();
		else if (words.Length == 2 && words[0] == "key")
			Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
		else if (words.Length == 2 && words[0] == "alert")
			Console.WriteLine("Host: alert " + words[1] + (AJavaTools.UI.AnswerAlert(-int.Parse(words[1])) ? "" : " (no alert)"));
		else if (words.Length == 2 && words[0] == "network")
			EngineHost.InternetReachable = words[1] == "on";
		else if ((words[0] == "tap" || words[0] == "hold") && control != null)
			Console.WriteLine("Host: " + line.Trim() + (UIManager.Tap(control, words.Length > 2 ? float.Parse(words[2], CultureInfo.InvariantCulture) : 0.5f, words[0] == "hold" ? 30 : 0) ? "" : " (not taken)"));
		else if (words[0] == "tap" && touched != null && touched.GetComponent<Collider>() != null && Camera.main != null)
			Touch(words[1], Camera.main.WorldToScreenPoint(touched.transform.position));
		else if (words[0] == "type" && field != null)
			Console.WriteLine("Host: type " + words[1] + (field.HostType(words.Length > 2 ? words[2] : "") ? "" : " (not taken)"));
		else
			Console.WriteLine("Host: no such command or control: " + line);
	}

	static void Touch(string name, Vector3 point)
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.devicePos = point;
		ptr.isTap = true;
		foreach (POINTER_INFO.INPUT_EVENT evt in new POINTER_INFO.INPUT_EVENT[] { POINTER_INFO.INPUT_EVENT.PRESS, POINTER_INFO.INPUT_EVENT.TAP })
		{
			ptr.evt = evt;
			UIManager.Send(ptr);
		}
		Console.WriteLine("Host: tap " + name);
	}

	static IUIObject Control(string name)
	{
		string[] parts = name.Split('#');
		List<IUIObject> controls = Controls(parts[0]);
		int n = parts.Length > 1 ? int.Parse(parts[1]) : 1;
		return n >= 1 && n <= controls.Count ? controls[n - 1] : null;
	}

	static List<IUIObject> Controls(string path)
	{
		List<IUIObject> controls = new List<IUIObject>();
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(IUIObject)))
		{
			SpriteRoot sprite = o as SpriteRoot;
			if ((sprite == null || !sprite.IsHidden()) && (path == null || EngineHost.Matches(((Component)o).gameObject, path)))
				controls.Add((IUIObject)o);
		}
		return controls;
	}

	static void Look()
	{
		GameObject window = WindowManager.instance != null ? WindowManager.instance.GetCurWindow() : null;
		Console.WriteLine("Host: window " + (window != null ? window.name : "none"));
		foreach (IUIObject control in Controls(null))
		{
			string path = PathOf(control.transform);
			int n = Controls(path).IndexOf(control) + 1;
			Console.WriteLine("Host: control " + path + (n > 1 ? "#" + n : ""));
		}
		foreach (SpriteText text in UnityEngine.Object.FindObjectsOfType(typeof(SpriteText)))
		{
			if (!text.IsHidden() && text.Text.Length > 0)
				Console.WriteLine("Host: text " + PathOf(text.transform) + ": " + text.Text.Replace("\n", " / "));
		}
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}
}
