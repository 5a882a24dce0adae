// Stand-in for Java class com.unity3d.player.UnityPlayer (Unity's Android player): only UnitySendMessage, which
// the other Java stand-ins use to answer; there is no current activity on this device.
using UnityEngine;

namespace com.unity3d.player
{
	public class UnityPlayer
	{
		public static void UnitySendMessage(string gameObjectName, string methodName, string message)
		{
			AndroidMessagePump.Post(gameObjectName, methodName, message);
		}
	}
}
