using System;
using UnityEngine;

// The host: boots the game, then plays the player's lines from standard input (frames N, tap NAME, type NAME TEXT);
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
		if (words[0] == "tap" && control != null)
			Console.WriteLine("Host: tap " + words[1] + (UIManager.Tap(control) ? "" : " (not taken)"));
		else if (words[0] == "tap" && touched != null && touched.GetComponent<Collider>() != null && Camera.main != null)
			Touch(words[1], Camera.main.WorldToScreenPoint(touched.transform.position));
		else if (words[0] == "type" && field != null)
			Console.WriteLine("Host: type " + words[1] + (field.HostType(words.Length > 2 ? words[2] : "") ? "" : " (not taken)"));
		else if (words.Length > 0)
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
		GameObject go = GameObject.Find(name);
		if (go != null && go.GetComponent(typeof(IUIObject)) != null)
			return (IUIObject)go.GetComponent(typeof(IUIObject));
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(IUIObject)))
		{
			if (o.name == name)
				return (IUIObject)o;
		}
		return null;
	}
}
