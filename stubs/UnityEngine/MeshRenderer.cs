// Stand-in for UnityEngine.MeshRenderer (Unity engine): renders the MeshFilter's mesh; draws nothing.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
