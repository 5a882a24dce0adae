// Stand-in for the Android main looper's delivery of UnitySendMessage calls: messages from the Java side reach the
// named Unity object on a later frame, as on a device.
using System.Collections.Generic;

namespace UnityEngine
{
	internal sealed class AndroidMessagePump : MonoBehaviour
	{
		private struct Message
		{
			public string objectName;
			public string methodName;
			public string text;
		}

		private static AndroidMessagePump pump;
		private static List<Message> queue = new List<Message>();

		public static void Post(string objectName, string methodName, string text)
		{
			if (pump == null)
			{
				GameObject go = new GameObject("AndroidMessagePump");
				Object.DontDestroyOnLoad(go);
				pump = go.AddComponent<AndroidMessagePump>();
				queue.Clear();
			}
			Message message = new Message();
			message.objectName = objectName;
			message.methodName = methodName;
			message.text = text;
			queue.Add(message);
		}

		private void Update()
		{
			if (queue.Count == 0)
			{
				return;
			}
			List<Message> due = queue;
			queue = new List<Message>();
			foreach (Message message in due)
			{
				GameObject target = GameObject.Find(message.objectName);
				if (target == null)
				{
					Debug.Log("UnitySendMessage: no object " + message.objectName + " for " + message.methodName);
					continue;
				}
				target.SendMessage(message.methodName, message.text);
			}
		}
	}
}
