// Stand-in for the Java VM behind Unity's JNI bridge: Java classes are the C# classes of this assembly whose full
// name is the Java class name (e.g. android.os.Build); any other class is not on this device (ClassNotFoundException).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class JavaClasses
	{
		private static readonly List<object> references = new List<object>();

		public static Type Find(string className)
		{
			Type type = typeof(JavaClasses).Assembly.GetType(className);
			if (type == null || string.IsNullOrEmpty(type.Namespace) || type.Namespace == "UnityEngine")
			{
				throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
			}
			return type;
		}

		public static object Construct(Type type, object[] args)
		{
			object[] javaArgs = Unwrap(args);
			try
			{
				return Activator.CreateInstance(type, javaArgs);
			}
			catch (MissingMethodException)
			{
				throw new AndroidJavaException("java.lang.NoSuchMethodError: <init> in " + type.FullName);
			}
			catch (TargetInvocationException e)
			{
				throw new AndroidJavaException(e.InnerException.ToString());
			}
		}

		public static object Invoke(Type type, object instance, string methodName, object[] args)
		{
			object[] javaArgs = Unwrap(args);
			BindingFlags flags = BindingFlags.Public | (instance == null ? BindingFlags.Static : BindingFlags.Instance);
			foreach (MethodInfo method in type.GetMethods(flags))
			{
				if (method.Name == methodName && Matches(method.GetParameters(), javaArgs))
				{
					try
					{
						return method.Invoke(instance, javaArgs);
					}
					catch (TargetInvocationException e)
					{
						throw new AndroidJavaException(e.InnerException.ToString());
					}
				}
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: " + methodName + " in " + type.FullName);
		}

		public static object GetField(Type type, object instance, string fieldName)
		{
			BindingFlags flags = BindingFlags.Public | (instance == null ? BindingFlags.Static : BindingFlags.Instance);
			FieldInfo field = type.GetField(fieldName, flags);
			if (field == null)
			{
				throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName + " in " + type.FullName);
			}
			return field.GetValue(instance);
		}

		public static T Convert<T>(object value)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return value == null ? default(T) : (T)(object)new AndroidJavaObject(value.GetType(), value);
			}
			return value == null ? default(T) : (T)value;
		}

		public static IntPtr Reference(object instance)
		{
			if (instance == null)
			{
				return IntPtr.Zero;
			}
			int index = references.IndexOf(instance);
			if (index < 0)
			{
				references.Add(instance);
				index = references.Count - 1;
			}
			return new IntPtr(index + 1);
		}

		private static object[] Unwrap(object[] args)
		{
			if (args == null)
			{
				return new object[0];
			}
			object[] result = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				AndroidJavaObject obj = args[i] as AndroidJavaObject;
				result[i] = obj != null ? obj.instance : args[i];
			}
			return result;
		}

		private static bool Matches(ParameterInfo[] parameters, object[] args)
		{
			if (parameters.Length != args.Length)
			{
				return false;
			}
			for (int i = 0; i < args.Length; i++)
			{
				Type type = parameters[i].ParameterType;
				if (args[i] == null ? type.IsValueType : !type.IsInstanceOfType(args[i]))
				{
					return false;
				}
			}
			return true;
		}
	}
}
