// Stand-in for UnityEngine.MonoBehaviour (Unity engine): the base of game scripts; its messages are called by reflection.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost.StartCoroutine(this, routine);
		}
	}
}
