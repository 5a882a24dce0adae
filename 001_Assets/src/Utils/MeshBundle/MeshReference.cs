using UnityEngine;

/// <summary>
/// A reference to a mesh by a bundle. When meshes merge they can't be disposed of immediatelly
/// as they may be needed by other processes. A MeshReference is basically a container that holds
/// enough information so that it can be queried about mesh changes and it's properties.
/// </summary>
public class MeshReference : MonoBehaviour
{
	/// <summary>
	/// Set by MeshBundle.AddMesh. Mesh is the bundle's record of this object's merged geometry.
	/// </summary>
	public MeshBundle 		MeshBundle;
	public MeshBundle.Mesh 	Mesh;
}
