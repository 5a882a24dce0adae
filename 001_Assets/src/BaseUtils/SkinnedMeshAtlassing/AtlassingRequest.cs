using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Input to AtlassBuilder.Atlassize. ChannelSet names shader texture properties. ChannelSetMaxSizes
/// holds the atlas size for the channel at the same index, so it needs one entry per channel.
/// </summary>
[Serializable]
public class AtlassingRequest
{
    /// <summary>
    /// Request for [Diffuse] channel only
    /// </summary>
    public static readonly string[] ChannelSet_Diffuse      = new string[] { "_MainTex" };
    /// <summary>
    /// Request for [Diffuse, Normal] channel pair
    /// </summary>
    public static readonly string[] ChannelSet_DiffuseNormal = new string[] { "_MainTex", "_BumpMap" };

    public string AtlassTag = "ATLASS";
    /// <summary>
    /// Pixel gap PackTextures leaves between packed textures.
    /// </summary>
    public int PadSize;
    public int MaxAtlassSize = 1024;
    /// <summary>
    /// UV inset on each side before remapping. At 0.03, sampling stays 3% of a tile away from its
    /// edges.
    /// </summary>
    public float Ident = 0.03f;
    /// <summary>
    /// Current CPP implementation eats a lot of ram (startup with 2.5 Gigabytes per call) if you use 2048 size atlass.
    /// Beware!
    /// </summary>
    public string[] ChannelSet = AtlassingRequest.ChannelSet_Diffuse;
    public int[] ChannelSetMaxSizes = { 1024 };
    public IEnumerable<GameObject> MeshObjs;

    public AtlassingRequest(string atlassTag, string[] channelSet, int[] channelSetMaxSizes, IEnumerable<GameObject> meshObjs)
    {
        AtlassTag = atlassTag;
        ChannelSet = channelSet;
        ChannelSetMaxSizes = channelSetMaxSizes;
        MeshObjs = meshObjs;
    }
}
