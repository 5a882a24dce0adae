// Stand-in for UnityEngine.BoneWeight (Unity engine): up to four bone influences of a vertex.
namespace UnityEngine
{
	public struct BoneWeight
	{
		public int boneIndex0;
		public int boneIndex1;
		public int boneIndex2;
		public int boneIndex3;
	}
}
