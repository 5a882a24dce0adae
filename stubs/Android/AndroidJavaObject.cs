// Stand-in for UnityEngine.AndroidJavaObject (Unity's JNI bridge): a Java object is an instance of the C# stand-in
// class named like the Java class (see JavaClasses); methods and fields are reached by their Java names.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal object instance;
		internal Type javaClass;

		public AndroidJavaObject(string className, params object[] args)
		{
			javaClass = JavaClasses.Find(className);
			instance = JavaClasses.Construct(javaClass, args);
		}

		internal AndroidJavaObject(Type javaClass, object instance)
		{
			this.javaClass = javaClass;
			this.instance = instance;
		}

		public void Call(string methodName, params object[] args)
		{
			JavaClasses.Invoke(javaClass, instance, methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return JavaClasses.Convert<T>(JavaClasses.Invoke(javaClass, instance, methodName, args));
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return JavaClasses.Convert<T>(JavaClasses.Invoke(javaClass, null, methodName, args));
		}

		public T Get<T>(string fieldName)
		{
			return JavaClasses.Convert<T>(JavaClasses.GetField(javaClass, instance, fieldName));
		}

		public T GetStatic<T>(string fieldName)
		{
			return JavaClasses.Convert<T>(JavaClasses.GetField(javaClass, null, fieldName));
		}

		public IntPtr GetRawObject()
		{
			return JavaClasses.Reference(instance);
		}

		public void Dispose()
		{
			instance = null;
		}
	}
}
