// Stand-in for UnityEngine.LineRenderer (Unity engine): keeps the line's points; draws nothing.
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		Vector3[] _positions = new Vector3[0];

		public void SetVertexCount(int count)
		{
			Vector3[] positions = new Vector3[count];
			System.Array.Copy(_positions, positions, Mathf.Min(count, _positions.Length));
			_positions = positions;
		}

		public void SetPosition(int index, Vector3 position)
		{
			_positions[index] = position;
		}
	}
}
