/*
 * Builds one atlas per texture channel from the materials of a set of mesh objects, then rewrites
 * each mesh so it samples those atlases. For each channel it gathers the distinct textures, packs
 * them and stores the atlas under the tag plus the channel name. Each object then has its channel
 * textures swapped for the atlases, and its UVs are clamped and remapped into the rectangle of its
 * channel-0 texture. Skinned objects first get a rebuilt renderer that holds a copied mesh. At the
 * end the source textures are unloaded and the atlases are returned.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AtlassBuilder  
{
    public Atlass[] Atlassize(AtlassingRequest request)
    {
        string Tag = request.AtlassTag;
        Dictionary<string, Atlass> result = new Dictionary<string, Atlass>();
        List<Texture2D> disposableTextures = new List<Texture2D>();

        // ChannelSet and ChannelSetMaxSizes are parallel arrays: index i picks both the channel
        // name and that channel's atlas size.
        for (int i = 0; i < request.ChannelSet.Length; i++)
        {
            string curChannel = request.ChannelSet[i];

            #region Gather textures
            List<Texture2D> toAtlassize = new List<Texture2D>();
            foreach (GameObject meshObj in request.MeshObjs)
            {
                toAtlassize.AddArray(GetMeshTextures(meshObj, curChannel));
            }

            // Distinct stops Atlass from getting duplicate keys when objects share a texture.
            // Reverse changes the order in which textures are handed to PackTextures.
            toAtlassize = toAtlassize
                .Distinct()
                .Reverse()
                .ToList();
            #endregion
            #region Atlassize
            // Each channel needs at least one texture, because the atlas takes its format from the
            // first one.
            Atlass atlass = new Atlass(toAtlassize.ToArray(), request.ChannelSetMaxSizes[i], request.PadSize, Tag+curChannel);
            // Uploads the atlas without rebuilding mipmaps and marks it no longer readable, which
            // drops its CPU-side copy.
            atlass.Texture.Apply(false, true);
            #endregion

            result[Tag + curChannel] = atlass;

            // Source textures are only collected here. They are unloaded after remapping, because
            // the remap step still looks them up by reference.
            disposableTextures.AddCollection(toAtlassize);
        }

        #region Apply Atlass
        foreach (GameObject meshObj in request.MeshObjs)
        {
            Mesh outputMesh;
            Material[] materials;
            SkinnedMeshRenderer skinnedSmr = meshObj.GetComponent<SkinnedMeshRenderer>();
            MeshRenderer meshRenderer = meshObj.GetComponent<MeshRenderer>();
            MeshFilter meshFilter = meshObj.GetComponent<MeshFilter>();

            if (skinnedSmr != null)
            {
                // The renderer is replaced by one that owns a freshly copied Mesh, so the UV edits
                // below leave the original mesh asset untouched.
                skinnedSmr = CloneSkinnedMeshRenderer(meshObj);
                outputMesh = skinnedSmr.sharedMesh;
                materials = skinnedSmr.materials;
            }
            else if (meshFilter != null && meshRenderer != null)
            {
                outputMesh = meshFilter.mesh;
                // meshFilter.mesh and renderer.materials return per-object instances, so the edits
                // below stay on this object.
                materials = meshRenderer.materials;
            }
            else
            {
                throw new System.Exception("Invalid mesh requested for atlassing.");
            }
            if (materials == null || materials.Length == 0)
            {
                throw new System.Exception("Abnormal situation: materialData is invalid at "+meshObj.name);
            }
            
            // A vertex shared by several triangles or submeshes is remapped only once. Without
            // these flags, a second pass would shrink UVs that are already atlased.
            bool[] setFlags = new bool[outputMesh.vertexCount];
            
            Vector2[] uvs = outputMesh.uv;
            for (int submeshId = 0; submeshId < outputMesh.subMeshCount; submeshId++)
            {
                Texture2D texToAtlass = null;
                // The UV rectangle always comes from the channel-0 texture and atlas. Other
                // channels only have their texture retargeted.
                string channelOfTexToAtlass = request.ChannelSet[0];
                for (int i = 0; i < request.ChannelSet.Length; i++)
                {
                    string curChannel = request.ChannelSet[i];

                    Texture curTexture = materials[submeshId].GetTexture(curChannel);
                    if (curTexture != null)
                    {
                        // result holds an atlas for every entry in ChannelSet, so this lookup
                        // always finds one.
                        materials[submeshId].SetTexture(curChannel, result[Tag + curChannel].Texture);
                        if (i == 0)
                        {
                            texToAtlass = (Texture2D)curTexture;
                            channelOfTexToAtlass = curChannel;
                        }
                    }
                }
                // Submeshes with no channel-0 texture keep their original UVs.
                if (texToAtlass == null) continue;
                Rect uvRect = result[Tag + channelOfTexToAtlass].GetUVsFor(texToAtlass);

                foreach (int triIdx in outputMesh.GetTriangles(submeshId))
                {
                    if (!setFlags[triIdx])
                    {
                        #region Calculate uv, apply ident
                        // Clamps to [Ident, 1-Ident], then scales into the rectangle. Example:
                        // with Ident 0.03, uv (0, 0.5) and rect x=0.5, y=0, w=0.5, h=0.25, x
                        // becomes 0.5+0.5*0.03=0.515 and y becomes 0+0.25*0.5=0.125.
                        if (uvs[triIdx].x < request.Ident)
                        {
                            uvs[triIdx].x = request.Ident;
                        }
                        if (uvs[triIdx].y < request.Ident)
                        {
                            uvs[triIdx].y = request.Ident;
                        }
                        if (uvs[triIdx].x > (1.0f - request.Ident))
                        {
                            uvs[triIdx].x = (1.0f - request.Ident);
                        }
                        if (uvs[triIdx].y > (1.0f - request.Ident))
                        {
                            uvs[triIdx].y = (1.0f - request.Ident);
                        }
                        uvs[triIdx].x = uvRect.x + (uvRect.width * uvs[triIdx].x);
                        uvs[triIdx].y = uvRect.y + (uvRect.height * uvs[triIdx].y);
                        #endregion
                        setFlags[triIdx] = true;
                    }
                }
            }
            // Mesh.uv returns a copy, so the edited array has to be assigned back.
            outputMesh.uv = uvs;
            #region Apply result
            if (skinnedSmr != null)
            {
                skinnedSmr.sharedMesh = outputMesh;
                skinnedSmr.materials = materials;
            }
            else if (meshFilter != null && meshRenderer != null)
            {
                meshFilter.mesh = outputMesh;
                meshRenderer.materials = materials;
            }
            #endregion
        }
        #endregion
        #region Destroy disposable textures. This will give us real effect of memory economy.
        foreach(Texture2D tex in disposableTextures)
        {
            // Unloads each source texture. The materials processed above now point at the atlases
            // instead.
            Resources.UnloadAsset(tex);
        }
        #endregion

        // Returns one atlas per distinct channel name. A repeated channel name overwrites the
        // earlier atlas.
        return result.Values.ToList().ToArray();
    }

    #region Utilities
    private Texture2D[] GetMeshTextures(GameObject goMesh, string textureChannel)
    {
        Material[] materials = null;
        SkinnedMeshRenderer skinnedSmr = goMesh.GetComponent<SkinnedMeshRenderer>();
        MeshRenderer meshRenderer = goMesh.GetComponent<MeshRenderer>();

        if (skinnedSmr != null)
        {
            materials = skinnedSmr.sharedMaterials;
        }
        // If an object has both renderers, the MeshRenderer's materials are used.
        if (meshRenderer != null)
        {
            materials = meshRenderer.sharedMaterials;
        }
        if (materials != null)
        {
            // Reads sharedMaterials, so gathering creates no material instances. Every channel
            // texture must be a Texture2D for the cast to work.
            return materials
                .ToList<Material>()
                .FindAll(m => m.GetTexture(textureChannel) != null)
                .Select(m => (Texture2D)m.GetTexture(textureChannel))
                .ToArray();
        }
        return new Texture2D[0];
    }
    private SkinnedMeshRenderer CloneSkinnedMeshRenderer(GameObject meshObj)
    {
        var smr = meshObj.GetComponent<SkinnedMeshRenderer>();

        // Renderer settings are captured before the component is destroyed so they can be restored
        // on its replacement.
        var bones = smr.bones;
        var castShadows = smr.castShadows;
        var enabled = smr.enabled;
        var hideFlags = smr.hideFlags;
        var lightmapIndex = smr.lightmapIndex;
        var lightmapTilingOffset = smr.lightmapTilingOffset;
        var materials = smr.materials;
        var name = smr.name;
        var quality = smr.quality;
        var receiveShadows = smr.receiveShadows;
        var tag = smr.tag;
        var updateWhenOffscreen = smr.updateWhenOffscreen;

        var oldMesh = smr.sharedMesh;
        if (oldMesh == null)
        {
            throw new System.Exception("Abnormal situation: CloneSkinnedMeshRenderer(): smr.sharedMesh = null");
        }
        #region Copy mesh
        // Copies the geometry, submesh indices, UV sets, colours and skinning data into a new Mesh
        // used only by the rebuilt renderer.
        var mesh = new Mesh();
        mesh.vertices = oldMesh.vertices;
        mesh.normals = oldMesh.normals;
        mesh.tangents = oldMesh.tangents;
        mesh.subMeshCount = oldMesh.subMeshCount;

        for (int subMeshIdx = 0; subMeshIdx < oldMesh.subMeshCount; ++subMeshIdx)
        {
            mesh.SetTriangleStrip(oldMesh.GetTriangleStrip(subMeshIdx), subMeshIdx);
        }
        mesh.uv = oldMesh.uv;
        mesh.uv1 = oldMesh.uv1;
        mesh.uv2 = oldMesh.uv2;
        mesh.colors = oldMesh.colors;
        mesh.bindposes = oldMesh.bindposes;
        mesh.boneWeights = oldMesh.boneWeights;
        #endregion
        // DestroyImmediate removes the renderer at once, which lets a new SkinnedMeshRenderer be
        // added to the same object within this call.
        GameObject.DestroyImmediate(smr);

        smr = meshObj.AddComponent<SkinnedMeshRenderer>();
        smr.bones = bones;
        smr.castShadows = castShadows;
        smr.enabled = enabled;
        smr.hideFlags = hideFlags;
        smr.lightmapIndex = lightmapIndex;
        smr.lightmapTilingOffset = lightmapTilingOffset;
        smr.materials = materials;
        smr.name = name;
        smr.quality = quality;
        smr.receiveShadows = receiveShadows;
        smr.tag = tag;
        smr.updateWhenOffscreen = updateWhenOffscreen;

        smr.sharedMesh = mesh;

        return smr;
    }
    #endregion
}
