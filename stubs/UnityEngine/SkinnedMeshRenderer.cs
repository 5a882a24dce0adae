// Stand-in for UnityEngine.SkinnedMeshRenderer (Unity engine): a mesh with bones; skins and draws nothing.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
		public SkinQuality quality;
		public bool updateWhenOffscreen;
	}
}
