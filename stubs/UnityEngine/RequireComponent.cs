// Stand-in for UnityEngine.RequireComponent (Unity engine): the component types a class needs on its GameObject.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : System.Attribute
	{
		public System.Type m_Type0;

		public RequireComponent(System.Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}
}
