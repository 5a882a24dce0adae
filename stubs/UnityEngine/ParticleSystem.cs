// Stand-in for UnityEngine.ParticleSystem (Unity engine): keeps its settings; emits and simulates nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public float startRotation;

		public void Emit(int count)
		{
		}

		public void Stop(bool withChildren)
		{
		}
	}
}
