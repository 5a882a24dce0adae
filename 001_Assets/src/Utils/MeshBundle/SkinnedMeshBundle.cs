using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Mesh bundle uses meshes with bone effects and therefore requires more attention when batching
/// them into a mesh bundle. The simple vertex group combination won't work and therefore additional
/// efforts were required so that transformations and geometry don't get corrupted if they're a bit
/// different from what a test phase applied.
/// </summary>
public class SkinnedMeshBundle : MeshBundle, IMeshBundle
{
	public override void Awake ()
	{
		// Must be set before base.Awake, which creates a SkinnedMeshRenderer or a MeshFilter and
		// MeshRenderer depending on this flag.
		bundleFlags |= BundleFlags.UseSkinning;

		base.Awake ();
	}
}
