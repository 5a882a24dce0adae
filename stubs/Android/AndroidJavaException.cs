// Stand-in for UnityEngine.AndroidJavaException (Unity's JNI bridge): a Java exception seen from C#.
using System;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message)
		{
		}
	}
}
