using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Mesh bundle uses meshes that don't use bone effects. Therefore a simple combination of vertices groups
/// for meshes that don't use skinning.
/// </summary>
public class RegularMeshBundle : MeshBundle, IMeshBundle
{
}
