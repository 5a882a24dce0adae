using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// On Start, gathers child renderers of the chosen type, optionally atlases their textures, then
/// hands each object to a MeshBundle added to this object.
/// </summary>
class BatchHierarchy : MonoBehaviour 
{
    public string AtlassTag = "UNTITLED_ATLASS";
    /// <summary>
    /// Process atlassing operation?
    /// </summary>
    public bool ProcessAtlassing = true;
    /// <summary>
    /// See MeshBundle.cs on what's going on here.
    /// </summary>
    public bool ProcessMeshes = true;
    public MeshBundleType BundleType = MeshBundleType.Regular;

    /// <summary>
    /// Texture Channel set for atlassing
    /// </summary>
    public string[] ChannelSet = AtlassingRequest.ChannelSet_Diffuse;
    /// <summary>
    /// Massif of max texture atlass sizes, that correspond to specified channel sets.
    /// </summary>
    public int[] ChannelSetMaxSizes = { 1024 };

    public GameObject[] ExcludeObjs = new GameObject[0]; 

    public void Start()
    {
        Batch();
    }

    public void Batch()
    {
        // Regular collects MeshRenderer objects, and any other type collects SkinnedMeshRenderer
        // objects. ExcludeObjs match by exact GameObject, so excluding a parent does not exclude
        // its children.
        List<GameObject> meshRenderers;
        if (BundleType == MeshBundleType.Regular)
        {
            meshRenderers = GetComponentsInChildren<MeshRenderer>()
                .Select(mr => mr.gameObject)
                .Except(ExcludeObjs)
                .ToList();
        }
        else
        {
            meshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>()
                .Select(mr => mr.gameObject)
                .Except(ExcludeObjs)
                .ToList();
        }
        // Atlass all collected meshes.
        if (ProcessAtlassing)
        {
            // Atlasing runs first, so the bundle receives meshes whose UVs and renderers have
            // already been replaced.
            new AtlassBuilder().Atlassize(new AtlassingRequest(AtlassTag, ChannelSet, ChannelSetMaxSizes, meshRenderers));
        }
        // Process meshes.
        if (ProcessMeshes)
        {
            MeshBundle bundle;
            if (BundleType == MeshBundleType.Regular)
            {
                bundle = gameObject.AddComponent<RegularMeshBundle>();
            }
            else
            {
                bundle = gameObject.AddComponent<SkinnedMeshBundle>();
            }
            foreach (GameObject mr in meshRenderers)
            {
                bundle.AddMesh(mr);
            }
        }
    }
}
