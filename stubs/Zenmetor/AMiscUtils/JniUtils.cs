// Stand-in for Zenmetor.Plugins.AMiscUtils.JniUtils (the maker's misc utilities): JNI calls that log a Java
// exception instead of throwing it.
using System;
using UnityEngine;

namespace Zenmetor.Plugins.AMiscUtils
{
	public static class JniUtils
	{
		private static readonly Logger log = new Logger("JniUtils");

		public static AndroidJavaObject Instantiate(string className, object[] args)
		{
			try
			{
				return new AndroidJavaObject(className, args);
			}
			catch (AndroidJavaException e)
			{
				log.E("Instantiate({0}) failed: {1}", className, e.Message);
				return null;
			}
		}

		public static void CallSafe(AndroidJavaObject obj, string method, params object[] args)
		{
			if (obj == null)
			{
				log.E("CallSafe({0}): no Java object", method);
				return;
			}
			try
			{
				obj.Call(method, args);
			}
			catch (AndroidJavaException e)
			{
				log.E("CallSafe({0}) failed: {1}", method, e.Message);
			}
		}

		public static T CallSafe<T>(AndroidJavaObject obj, string method, params object[] args)
		{
			if (obj == null)
			{
				log.E("CallSafe({0}): no Java object", method);
				return default(T);
			}
			try
			{
				return obj.Call<T>(method, args);
			}
			catch (AndroidJavaException e)
			{
				log.E("CallSafe({0}) failed: {1}", method, e.Message);
				return default(T);
			}
		}
	}
}
