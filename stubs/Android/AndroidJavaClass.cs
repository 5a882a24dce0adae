// Stand-in for UnityEngine.AndroidJavaClass (Unity's JNI bridge): a Java class whose statics are reached by name.
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(JavaClasses.Find(className), null)
		{
		}
	}
}
