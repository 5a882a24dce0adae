/*
 * Merges the geometry of many renderers into one Unity mesh drawn by a single renderer on this
 * object: a MeshRenderer, or a SkinnedMeshRenderer when UseSkinning is set before Awake runs.
 * AddMesh appends each source mesh's vertex streams to shared per-stream lists and shifts its
 * triangle indices into per-material lists. It also merges bones, then destroys the source
 * renderer so only the bundle draws that geometry. Streams are held either as lists (while adding)
 * or as arrays (while editing or committing); the ArraysChanged and ListsChanged flags record
 * which side is newer, and the two Sync methods copy it across. Edits only raise commit flags, and
 * Update pushes the flagged streams to the mesh once per frame, after re-placing vertices of
 * referenced meshes whose transforms moved.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = System.Object;

/// <summary>
/// A combination of meshes and skinned meshes (with their children and bone hierarchies) into one
/// renderable batch. One MeshBundle should have mesh attachments and skinned mesh attachments (using the same skeleton)
/// with their material attachments. The techinque of material accumulation is to combine several meshes into one
/// (maintaining just one game object). This will allow processing all meshes by a video card at once. In addition,
/// lightmaps will be link properly so that another expensive operation is avioded (baking light). 
/// Pay special attention to order of operation when working and making modifications to mesh bundle.
/// For example, adding mesh must happen first and foremost. Once a mesh group has been added to bundle.
/// From that point onward every single modification must take that into account.
/// Also, avoid changing mesh (adding, removing, or changing hierarchy) once a mesh bundle has been. If
/// change is required then revert mesh bundle to original mesh state and re-bake once the mesh has been
/// updated.
/// </summary>
public abstract class MeshBundle : MonoBehaviour, IMeshBundle
{
	/// <summary>
	/// Starting capacity for each stream list and each per-material triangle list, so early appends
	/// do not regrow them.
	/// </summary>
	private const int AverageVertexChunk = 300;

	/// <summary>
	/// One per-vertex stream of the combined mesh; the non-generic base lets the bundle keep every
	/// stream in one list and sync them all without knowing their element types.
	/// </summary>
	protected abstract class VertexData
	{
		/// <summary>
		/// Used together with the element type to find a stream in GetVertexData.
		/// </summary>
		public VertexDataType 	type;
		/// <summary>
		/// In case we've added a mesh without some buffer (like color) but other meshes do use it. We need
		/// to flag it so that the mesh will be comitted.
		/// </summary>
		public bool 			dataUsedBySomeMaterial;

		/// <summary>
		/// Both conversions do nothing while no added mesh has supplied this stream, so unused
		/// streams never get a list or array built.
		/// </summary>
		public abstract void ArrayToList ();
		public abstract void ListToArray ();
	}
	protected class VertexData <T> : VertexData
	{
		/// <summary>
		/// The same stream in two forms: AddMesh appends to asList, while UpdateMesh, HideMesh and
		/// the commit read or write asArray.
		/// </summary>
		public T[] 		asArray;
		public List<T> 	asList = new List<T> (AverageVertexChunk);

		public override void ArrayToList ()
		{
			if (dataUsedBySomeMaterial)
			{
				asList = asArray.ToList ();
			}
		}
		public override void ListToArray ()
		{
			if (dataUsedBySomeMaterial)
			{
				asArray = asList.ToArray ();
			}
		}

		/// <summary>
		/// Appends one mesh's data so every stream stays aligned with the vertex stream.
		/// meshVertexCount is the new mesh's vertex count and mbVertexCount is the bundle's count
		/// before it. Example: a bundle of 100 vertices without UVs gets a 50-vertex mesh with UVs;
		/// 100 default entries are added and then the 50 real ones, giving 150.
		/// </summary>
		public void AddDataToList (T[] vertexData, int meshVertexCount, int mbVertexCount)
		{
			if (vertexData.Length == 0 && dataUsedBySomeMaterial)
			{
				// Some meshes may not have specific vertex data so we need to create dummy info
				// to fill in mesh bundle. We don't fill in with real data anyway.
				// IE. Mesh has no UV buffer but mesh bundle does.
				LangUtils.AddArray (asList, new T[meshVertexCount]);
			}
			else if (vertexData.Length > 0 && dataUsedBySomeMaterial == false)
			{
				// Fill buffer with dummy data as mesh bundle processed so far has no mesh that uses any particular
				// buffer. However we've just added a mesh that does use it so we have to create dummy data and add it.
				// Consider two meshes. One doesn't uses lightmaps and makes mesh bundle not use it as well. However
				// second mesh uses lightmaps. In order to avoid missing vertex data in mesh bundle we "fill in" the
				// gapping hole with dummy entries.
				LangUtils.AddArray (asList, new T[mbVertexCount]);
				// From here on, later meshes lacking this stream get default entries in the first
				// branch.
				dataUsedBySomeMaterial = true;
				LangUtils.AddArray (asList, vertexData);
			}
			else if (vertexData.Length > 0 && dataUsedBySomeMaterial)
			{
				LangUtils.AddArray (asList, vertexData);
			}
			else 
			{
				// mesh doesn't use vertex data, this portion is for meshes that don't use what other meshes
				// use and therefore don't need dummy entries
			}
		}

		public void CommitToMesh (T[] meshData)
		{
			if (dataUsedBySomeMaterial)
			{
				meshData = asArray;
			}
		}
	}

	/// <summary>
	/// Where one source submesh ended up: the bundle material it was merged into and how many
	/// triangle indices it contributed.
	/// </summary>
	[Serializable]
	public struct Submesh
	{
		/// <summary>
		/// Set to the material's triangle list length after this submesh's indices were appended.
		/// </summary>
		public int 			mbTrianglesIndex;
		public int 			trianglesCount;
		public Material 	material;
	}

	[Serializable]
	public class Mesh
	{
		/// <summary>
		/// AddMesh sets this to the added object; AddMeshHierarchy overwrites it with the root
		/// passed in, which is what HideMeshHierarchy matches on.
		/// </summary>
		public GameObject 	hierarchyRoot;
		public bool 		fRemoved;

		public MeshReference 	meshReference;
		public Transform 		meshTransform;
		public Submesh[] 		submeshes;

		/// <summary>
		/// First index of this mesh's vertices in every shared stream; the mesh owns the range from
		/// here to here plus verticesCount.
		/// </summary>
		public int 				mbVertexIndex;
		public int 				verticesCount;
		/// <summary>
		/// Zero when the source mesh had no normals, and likewise for tangents; the transform loops
		/// then leave those entries alone.
		/// </summary>
		public int 				normalsCount;
		public int				tangentsCount;
		/// <summary>
		/// Maps bundle-local space back to the object's local space as it was last applied, so
		/// UpdateMesh can undo the old placement before applying the new one.
		/// </summary>
		public Matrix4x4 		bundleToObjMatrix;
		/// <summary>
		/// The object's transform as last baked; Update compares it with the live transform to
		/// detect movement.
		/// </summary>
		public Matrix4x4 		localToWorldMatrix;
	}

	[Flags]
	protected enum BundleFlags
	{
		/// <summary>
		/// ArraysChanged means asArray holds edits the lists lack; ListsChanged means the lists
		/// hold appends the arrays lack.
		/// </summary>
		ArraysChanged	= 1 << 0,
		ListsChanged	= 1 << 1,
		VertexColorsEnabled = 1 << 2,
		VertexUVEnabled = 1 << 3,
		VertexUV1Enabled = 1 << 4,
		VertexUV2Enabled = 1 << 5,
		VertexNormalsEnabled = 1 << 6,
		VertexTangentsEnabled = 1 << 7,
		UseSkinning		= 1 << 8
	}
	[Flags]
	protected enum CommitFlags
	{
		RequireTrianglesCommit 	= 1 << 0,
		RequireMaterialsCommit 	= 1 << 1,
		RequireVerticesCommit 	= 1 << 2,
		RequireColorsCommit 	= 1 << 3,
		RequireUVsCommit		= 1 << 4,
		RequireUVs1Commit		= 1 << 5,
		RequireUVs2Commit		= 1 << 6,
		RequireNormalsCommit	= 1 << 7,
		RequireTangentsCommit	= 1 << 8,
		RequireBoneWeightsCommit = 1 << 9,
		RequireBindposesCommit	= 1 << 10,
		RequireBonesCommit		= 1 << 11,
		RequireMaterialsUpdate	= 1 << 12,

		/// <summary>
		/// The buffers a newly added mesh can change; bones, bindposes and the material-only update
		/// are raised separately.
		/// </summary>
		RequireMeshDataCommit	= 
			RequireTrianglesCommit | 
			RequireMaterialsCommit | 
			RequireVerticesCommit | 
			RequireColorsCommit | 
			RequireUVsCommit | 
			RequireUVs1Commit | 
			RequireUVs2Commit |
			RequireNormalsCommit |
			RequireTangentsCommit |
			RequireBoneWeightsCommit
	}

	protected enum VertexDataType
	{
		Vertices,
		UV,
		UV1,
		UV2,
		Colors,
		Normals,
		Tangents,
		BoneWeights
	}

	private Transform 			mbTransform;
	private MeshRenderer 		mbMeshRenderer;
	private SkinnedMeshRenderer mbSkinnedMeshRenderer;

	/// <summary>
	/// Protected so a subclass can set UseSkinning before calling base.Awake, which picks the
	/// renderer type from it.
	/// </summary>
	protected BundleFlags 		bundleFlags;
	private CommitFlags 		commitFlags;
	private int 				mbVerticesCount;
	private UnityEngine.Mesh 	mbMesh;

	
	/// <summary>
	/// Direct handles to the streams that the transform loops touch on every vertex, cached in
	/// Awake to avoid repeated lookups.
	/// </summary>
	private VertexData<Vector3> 	vertices;
	private VertexData<Vector3> 	normals;
	private VertexData<Vector4> 	tangents;

	/// <summary>
	/// The first entry sets no type, so it takes the enum's default, Vertices, which is how
	/// GetVertexData finds it.
	/// </summary>
	private List<VertexData> 		vertexData = new List<VertexData> 
		{
			new VertexData<Vector3>		 	{ },
			new VertexData<Color>		 	{ type = VertexDataType.Colors},
			new VertexData<Vector2> 	 	{ type = VertexDataType.UV, },
			new VertexData<Vector2> 	 	{ type = VertexDataType.UV1, },
			new VertexData<Vector2>		 	{ type = VertexDataType.UV2, },
			new VertexData<Vector3>		 	{ type = VertexDataType.Normals, },
			new VertexData<Vector4>		 	{ type = VertexDataType.Tangents, },
			new VertexData<BoneWeight>	 	{ type = VertexDataType.BoneWeights, }
		};

	private List<Mesh> 			meshes = new List<Mesh>();
	private List<Transform>	 	mbBones = new List<Transform>();
	private List<Matrix4x4> 	mbBindposes = new List<Matrix4x4>();

	/// <summary>
	/// Each bundle material maps to the triangle indices drawn with it; every key becomes one
	/// submesh of the combined mesh, in enumeration order.
	/// </summary>
	private Dictionary<Material, List<int>> materials = new Dictionary<Material, List<int>>(10);
	/// <summary>
	/// Stands in for missing source materials so those submeshes still get a slot; the commit puts
	/// null on the renderer in its place.
	/// </summary>
	private Material						nullMaterial;
	/// <summary>
	/// Only meshes whose object carries a MeshReference are listed here and followed by Update.
	/// </summary>
	private List<Mesh>			 	updateableMeshes = new List<Mesh>();


	protected MeshBundle ()
	{
	}

	public virtual void Awake ()
	{
		mbTransform = transform;
		nullMaterial = new Material (Shader.Find ("Diffuse"));
		nullMaterial.name = "Null-Material";
		nullMaterial.color = Color.gray;

		vertices = GetVertexData<Vector3> (VertexDataType.Vertices);
		normals = GetVertexData<Vector3> (VertexDataType.Normals);
		tangents = GetVertexData<Vector4> (VertexDataType.Tangents);

		mbMesh = new UnityEngine.Mesh ();
		// UseSkinning must already be set here, since it chooses which renderer is added and every
		// later method tests the same flag.
		if ((bundleFlags & BundleFlags.UseSkinning) == BundleFlags.UseSkinning) 
		{
			mbSkinnedMeshRenderer = gameObject.AddComponent<SkinnedMeshRenderer> ();
			mbSkinnedMeshRenderer.sharedMesh = mbMesh;
		}
		else
		{
			var meshFilter = gameObject.AddComponent<MeshFilter> ();
			mbMeshRenderer = gameObject.AddComponent<MeshRenderer> ();
			meshFilter.sharedMesh = mbMesh;
		}
		// Marks the bundle object static, in line with its geometry being fixed to this object.
		gameObject.isStatic = true;
	}

	protected VertexData<T> GetVertexData<T> (VertexDataType type)
	{
		// Matches on both the runtime generic type and the type tag; when nothing matches, Find
		// returns null and the cast yields null.
		return (VertexData<T>)vertexData.Find (i => i is VertexData<T> && i.type == type);
	}

	/// <summary>
	/// Appends one object's mesh to the bundle. Every offset below uses mbVerticesCount as it was
	/// before this call; it is only refreshed at the end, so that line must stay last.
	/// </summary>
	public Mesh AddMesh (GameObject goMesh)
	{
		var meshData = new Mesh ()
		{
			meshReference = goMesh.GetComponent<MeshReference> (),
			hierarchyRoot = goMesh
		};
		meshes.Add (meshData);

		if (meshData.meshReference != null)
		{
			meshData.meshReference.MeshBundle = this;
			meshData.meshReference.Mesh = meshData;
			meshData.meshTransform = meshData.meshReference.transform;
			meshData.localToWorldMatrix = meshData.meshTransform.localToWorldMatrix;
			updateableMeshes.Add (meshData);
		}

		// Pulls any array edits made by UpdateMesh back into the lists before appending, so they
		// are not lost when the lists are turned into arrays again.
		SyncVertexArraysToLists ();

		SkinnedMeshRenderer skinnedMeshRenderer = null;
		MeshRenderer meshRenderer = null;
		MeshFilter meshFilter = null;
		UnityEngine.Mesh meshToAdd;
		// Starts outside the range the lightmap check accepts, so the check fails unless a
		// renderer supplies a valid index.
		int lightmapIndex = byte.MaxValue;
		Vector4 lightmapTilingOffset;
		Material[] materialsToAdd;
		if ((bundleFlags & BundleFlags.UseSkinning) == BundleFlags.UseSkinning) 
		{
			skinnedMeshRenderer = goMesh.GetComponent<SkinnedMeshRenderer> ();
			if (skinnedMeshRenderer == null)
			{
				throw new Exception ("Attempting to add game object without SkinnedMeshRenderer.");
			}
			meshToAdd = skinnedMeshRenderer.sharedMesh;
			materialsToAdd = skinnedMeshRenderer.sharedMaterials;
			lightmapIndex = skinnedMeshRenderer.lightmapIndex;
			lightmapTilingOffset = skinnedMeshRenderer.lightmapTilingOffset;
		}
		else
		{
			meshRenderer = goMesh.GetComponent<MeshRenderer> ();
			meshFilter = goMesh.GetComponent<MeshFilter> ();
			if (meshRenderer == null || meshFilter == null)
			{
				throw new Exception ("Attempting to add game object without MeshRenderer/MeshFilter.");
			}
			meshToAdd = meshFilter.sharedMesh;
			materialsToAdd = meshRenderer.sharedMaterials;
			lightmapIndex = meshRenderer.lightmapIndex;
			lightmapTilingOffset = meshRenderer.lightmapTilingOffset;
		}

		// Each submesh needs exactly one material; a mismatch throws before any stream is touched.
		if (meshToAdd.subMeshCount != materialsToAdd.Length)
		{
			throw new Exception ("Abnormal situation while merging mesh to mesh bundle. Number of materials in mesh doesn't match number of sub meshes");
		}
		meshData.submeshes = new Submesh[meshToAdd.subMeshCount];

		vertices.AddDataToList (meshToAdd.vertices, meshToAdd.vertexCount, mbVerticesCount);
		var normalsToAdd = meshToAdd.normals;
		var meshNormals = GetVertexData<Vector3> (VertexDataType.Normals);
		meshNormals.AddDataToList (normalsToAdd, meshToAdd.vertexCount, mbVerticesCount);
		var colors = GetVertexData<Color> (VertexDataType.Colors);
		colors.AddDataToList (meshToAdd.colors, meshToAdd.vertexCount, mbVerticesCount);
		var uv = GetVertexData<Vector2> (VertexDataType.UV);
		uv.AddDataToList (meshToAdd.uv, meshToAdd.vertexCount, mbVerticesCount);
		var uv1 = GetVertexData<Vector2> (VertexDataType.UV1);
		uv1.AddDataToList (meshToAdd.uv1, meshToAdd.vertexCount, mbVerticesCount);
		var uv2s = meshToAdd.uv2;
		var uv2 = GetVertexData<Vector2> (VertexDataType.UV2);
		uv2.AddDataToList (uv2s, meshToAdd.vertexCount, mbVerticesCount);
		var tangentsToAdd = meshToAdd.tangents;
		var meshTangents = GetVertexData<Vector4> (VertexDataType.Tangents);
		meshTangents.AddDataToList (tangentsToAdd, meshToAdd.vertexCount, mbVerticesCount);

		meshData.mbVertexIndex = mbVerticesCount;
		meshData.verticesCount = meshToAdd.vertexCount;
		meshData.normalsCount = normalsToAdd.Length;
		meshData.tangentsCount = tangentsToAdd.Length;

		// Shifts each submesh's indices by the bundle's earlier vertex count. Example: with 120
		// vertices already in the bundle, index 3 becomes 123.
		for (int i = 0; i < meshToAdd.subMeshCount; i += 1)
		{
			var smMaterial = materialsToAdd[i];
			var smTriangles = meshToAdd.GetTriangles (i);
			for (int j = 0; j < smTriangles.Length; j += 1)
			{
				smTriangles[j] += mbVerticesCount;
			}
			var mbMaterial = GetOrCreateBundleMaterial (smMaterial);
			LangUtils.AddArray (materials[mbMaterial], smTriangles);

			Submesh submeshData;
			submeshData.material = mbMaterial;
			submeshData.mbTrianglesIndex = materials[mbMaterial].Count;
			submeshData.trianglesCount = smTriangles.Length;
			meshData.submeshes[i] = submeshData;
		}

		// Only static meshes are baked into bundle-local space; skinned vertices are left as-is
		// because bones position them.
		if ((bundleFlags & BundleFlags.UseSkinning) != BundleFlags.UseSkinning)
		{
			var transformToMeshBundle = mbTransform.worldToLocalMatrix * goMesh.transform.localToWorldMatrix;
			for (int vidx = mbVerticesCount; vidx < (mbVerticesCount + meshToAdd.vertexCount); vidx += 1)
			{
				vertices.asList[vidx] = transformToMeshBundle.MultiplyPoint3x4 (vertices.asList[vidx]);
				if (meshData.normalsCount > 0)
				{
					// Normals and tangent directions use MultiplyVector so translation is ignored,
					// and are renormalized in case the transform scales.
					normals.asList[vidx] = transformToMeshBundle.MultiplyVector (normals.asList[vidx]).normalized;
				}
				if (meshData.tangentsCount > 0)
				{
					Vector3 tangentDir = transformToMeshBundle.MultiplyVector (tangents.asList[vidx]).normalized;
					// The tangent's w component keeps the source value unchanged.
					tangents.asList[vidx] = new Vector4 (tangentDir.x, tangentDir.y, tangentDir.z, tangents.asList[vidx].w);
				}
			}
		}
		// Saved so UpdateMesh can take these vertices back to object space before applying a new
		// transform.
		meshData.bundleToObjMatrix = goMesh.transform.worldToLocalMatrix * mbTransform.localToWorldMatrix;

		// Proceeds only when a lightmap index in the range 0 to 254 was found, the mesh has a
		// second UV set, and the bundle is not skinned. The bundle renderer gets that index with
		// identity tiling, and the source tiling is baked into the UVs instead.
		if (lightmapIndex > -1 && lightmapIndex < byte.MaxValue && uv2s.Length > 0 && (bundleFlags & BundleFlags.UseSkinning) != BundleFlags.UseSkinning)
		{
			mbMeshRenderer.lightmapIndex = lightmapIndex;
			mbMeshRenderer.lightmapTilingOffset = new Vector4 (1f, 1f, 0, 0);

			var lightmapOffsetX = lightmapTilingOffset.z;
			var lightmapOffsetY = lightmapTilingOffset.w;
			var lightmapScaleX = lightmapTilingOffset.x;
			var lightmapScaleY = lightmapTilingOffset.y;

			// Example: scale 0.5 and offset 0.25 turn a UV of 0.4 into 0.25 + 0.4 × 0.5 = 0.45.
			for (int uvi = mbVerticesCount; uvi < (mbVerticesCount + meshToAdd.vertexCount); uvi += 1)
			{
				var uv2v = uv2.asList[uvi];
				uv2v.x = lightmapOffsetX + uv2v.x * lightmapScaleX;
				uv2v.y = lightmapOffsetY + uv2v.y * lightmapScaleY;
				uv2.asList[uvi] = uv2v;
			}
			
		}

		// Merge bone list while mapping indices of original BoneWeights to a newly combined one.
		if ((bundleFlags & BundleFlags.UseSkinning) == BundleFlags.UseSkinning && skinnedMeshRenderer.bones.Length > 0)
		{
			var meshBonesList = skinnedMeshRenderer.bones.ToList ();
			var meshBindposesArray = meshToAdd.bindposes;
			var mapOldIndicesToNew = new Dictionary<int, int> ();
			
			// Bones already in the bundle keep their index; new ones are appended together with
			// their bindpose so both lists stay parallel. Example: mesh bones A, B with bundle
			// bones B gives A → 1 and B → 0.
			for (int bidx = 0; bidx < meshBonesList.Count; bidx += 1)
			{
				if (mbBones.Contains (meshBonesList[bidx]))
				{
					var mbBoneIndex = mbBones.IndexOf (meshBonesList[bidx]);
					mapOldIndicesToNew[bidx] = mbBoneIndex;
				}
				else
				{
					mbBones.Add (meshBonesList[bidx]);
					mbBindposes.Add (meshBindposesArray[bidx]);
					mapOldIndicesToNew[bidx] = mbBones.Count - 1;
				}
			}

			var meshBoneWeights = GetVertexData<BoneWeight> (VertexDataType.BoneWeights);
			// Bone weights are only collected here, for skinned meshes that have bones.
			meshBoneWeights.AddDataToList (meshToAdd.boneWeights, meshToAdd.vertexCount, mbVerticesCount);

			// Rewrites the four bone indices from the mesh's own bone order to the bundle order;
			// an index with no entry in the map throws KeyNotFoundException.
			for (int bw = 0; bw < meshToAdd.vertexCount; bw += 1) 
			{
				var mvidx = meshData.mbVertexIndex;
				var bwi = meshBoneWeights.asList[bw + mvidx];
				bwi.boneIndex0 = mapOldIndicesToNew[bwi.boneIndex0];
				bwi.boneIndex1 = mapOldIndicesToNew[bwi.boneIndex1];
				bwi.boneIndex2 = mapOldIndicesToNew[bwi.boneIndex2];
				bwi.boneIndex3 = mapOldIndicesToNew[bwi.boneIndex3];

				meshBoneWeights.asList[bw + mvidx] = bwi;
			}

			commitFlags |= CommitFlags.RequireBonesCommit;
			commitFlags |= CommitFlags.RequireBindposesCommit;
		}

		// The source renderer is removed so the object is drawn only through the bundle.
		if ((bundleFlags & BundleFlags.UseSkinning) == BundleFlags.UseSkinning)
		{
			Destroy (skinnedMeshRenderer);
		}
		else
		{
			Destroy (meshRenderer);
			Destroy (meshFilter);
		}

		GC.Collect ();

		var animationComponent = goMesh.GetComponent<Animation> ();
		if (animationComponent != null) 
		{
			Destroy (animationComponent);
		}

		// Raises every buffer commit, and ListsChanged makes the next sync rebuild the arrays from
		// the lists.
		commitFlags |= CommitFlags.RequireMeshDataCommit;
		bundleFlags |= BundleFlags.ListsChanged;

		mbVerticesCount = vertices.asList.Count;

		return meshData;
	}

	/// <summary>
	/// Adds every matching renderer under goRoot, skipping one on the bundle's own object, which
	/// holds the combined renderer added in Awake.
	/// </summary>
	public void AddMeshHierarchy (GameObject goRoot)
	{
		if ((bundleFlags & BundleFlags.UseSkinning) == BundleFlags.UseSkinning)
		{
			var skinnedMeshRenderers = goRoot.GetComponentsInChildren<SkinnedMeshRenderer> ();
			foreach (var skinnedMeshRenderer in skinnedMeshRenderers)
			{
				if (skinnedMeshRenderer.gameObject != gameObject)
				{
					var mesh = AddMesh (skinnedMeshRenderer.gameObject);
					mesh.hierarchyRoot = goRoot;
				}
			}
		}
		else 
		{
			var meshRenderers = goRoot.GetComponentsInChildren<MeshRenderer> ();
			foreach (var meshRenderer in meshRenderers)
			{
				if (meshRenderer.gameObject != gameObject)
				{
					var mesh = AddMesh (meshRenderer.gameObject);
					mesh.hierarchyRoot = goRoot;
				}
			}
		}
	}

	public void SetBundleShader (Shader shader)
	{
		// Changes the shader on the bundle's own material copies; RequireMaterialsUpdate reassigns
		// them to the renderer without clearing the mesh.
		foreach (var mat in materials.Keys)
		{
			mat.shader = shader;
		}
		commitFlags |= CommitFlags.RequireMaterialsUpdate;
	}

	#region MeshOperations
	public void HideMeshHierarchy (GameObject goRoot)
	{
		foreach (var mesh in meshes)
		{
			if (mesh.hierarchyRoot == goRoot)
			{
				HideMesh (mesh);
			}
		}
	}

	/// <summary>
	/// Collapses the mesh's vertex range to the bundle origin so its triangles cover no area; the
	/// mesh stays in the bundle.
	/// </summary>
	public void HideMesh (Mesh mesh)
	{
		SyncVertexListsToArrays ();
		for (int i = 0; i < mesh.verticesCount; i += 1)
		{
			vertices.asArray[i + mesh.mbVertexIndex] = new Vector3 (0, 0, 0);
		}
		commitFlags |= CommitFlags.RequireVerticesCommit;
	}
	#endregion

	/// <summary>
	/// Per frame: brings arrays up to date, re-places moved meshes, then commits flagged buffers
	/// once and clears the flags.
	/// </summary>
	public void Update ()
	{
		SyncVertexListsToArrays ();

		foreach (var mesh in updateableMeshes)
		{
			if (TransformMatricesNotEqual (mesh.localToWorldMatrix, mesh.meshTransform.localToWorldMatrix))
			{
				UpdateMesh (mesh);
			}
		}

		if ((int)commitFlags != 0)
		{
			CommitChangesToMesh (commitFlags);
			commitFlags = 0;
		}
	}

	/// <summary>
	/// Re-places one moved mesh in the arrays by composing bundle-from-world, world-from-object and
	/// the saved object-from-bundle matrix; the saved matrices then advance to the current pose.
	/// </summary>
	private void UpdateMesh (Mesh mesh)
	{
		SyncVertexListsToArrays ();
		var transformToMeshBundle = 
			mbTransform.worldToLocalMatrix *			// mesh bundle's space
			mesh.meshTransform.localToWorldMatrix *		// world space transformation 
			mesh.bundleToObjMatrix;						// object's original transformation
		for (int vidx = mesh.mbVertexIndex; vidx < (mesh.verticesCount + mesh.mbVertexIndex); vidx += 1)
		{
			vertices.asArray[vidx] = transformToMeshBundle.MultiplyPoint (vertices.asArray[vidx]);
			if (mesh.normalsCount > 0)
			{
				normals.asArray[vidx] = transformToMeshBundle.MultiplyVector (normals.asArray[vidx]);
			}
			if (mesh.tangentsCount > 0)
			{
				Vector3 tangentDir = transformToMeshBundle.MultiplyVector (tangents.asArray[vidx]);
				tangents.asArray[vidx] = new Vector4 (tangentDir.x, tangentDir.y, tangentDir.z, tangents.asArray[vidx].w);
			}
		}
		mesh.bundleToObjMatrix = mesh.meshTransform.worldToLocalMatrix * mbTransform.localToWorldMatrix;
		mesh.localToWorldMatrix = mesh.meshTransform.localToWorldMatrix;

		// ArraysChanged makes the next AddMesh copy these edits back into the lists.
		bundleFlags |= BundleFlags.ArraysChanged;
		commitFlags |= CommitFlags.RequireVerticesCommit;
		if (mesh.normalsCount > 0)
		{
			commitFlags |= CommitFlags.RequireNormalsCommit;
		}
		if (mesh.tangentsCount > 0)
		{
			commitFlags |= CommitFlags.RequireTangentsCommit;
		}
	}

	private void SyncVertexListsToArrays ()
	{
		if ((bundleFlags & BundleFlags.ListsChanged) == BundleFlags.ListsChanged)
		{
			foreach (var vertexData in this.vertexData)
			{
				vertexData.ListToArray ();
			}
			bundleFlags &= ~BundleFlags.ListsChanged;
		}
	}

	private void SyncVertexArraysToLists ()
	{
		if ((bundleFlags & BundleFlags.ArraysChanged) == BundleFlags.ArraysChanged)
		{
			foreach (var vertexData in this.vertexData)
			{
				vertexData.ArrayToList ();
			}
			bundleFlags &= ~BundleFlags.ArraysChanged;
		}
	}

	/// <summary>
	/// Returns the bundle's copy of an equal material, or creates one along with an empty triangle
	/// list. A new material raises RequireMaterialsCommit, which clears the mesh before the next
	/// commit.
	/// </summary>
	private Material GetOrCreateBundleMaterial (Material mat)
	{
		if (mat == null)
		{
			mat = nullMaterial;
		}
		var existingMaterial = materials.Keys.FirstOrDefault (m => MaterialsMatch (m, mat));
		if (existingMaterial == null)
		{
			existingMaterial = new Material (mat.shader);
			existingMaterial.CopyPropertiesFromMaterial (mat);
			existingMaterial.name = mat.name;
			materials.Add (existingMaterial, new List<int> (AverageVertexChunk));
			commitFlags |= CommitFlags.RequireMaterialsCommit;
		}
		return existingMaterial;
	}

	/// <summary>
	/// Materials match when shader and main texture are the same and, if both have a _Color
	/// property, the colors are equal.
	/// </summary>
	private bool MaterialsMatch (Material mat1, Material mat2)
	{
		var matchFlag = mat1.shader == mat2.shader && mat1.mainTexture == mat2.mainTexture;
		if (mat1.HasProperty ("_Color") && mat2.HasProperty ("_Color"))
		{
			matchFlag &= mat1.GetColor ("_Color") == mat2.GetColor ("_Color");
		}
		if (!matchFlag)
		{
		}
		return matchFlag;
	}

	/// <summary>
	/// The order matters: clearing the mesh drops every buffer, so it comes first and forces a full
	/// data commit. Vertices are set before triangles so the new indices are in range.
	/// </summary>
	private void CommitChangesToMesh (CommitFlags commitFlags)
	{
		SyncVertexListsToArrays ();

		if ((commitFlags & CommitFlags.RequireMaterialsCommit) == CommitFlags.RequireMaterialsCommit)
		{
			mbMesh.Clear ();
			commitFlags |= CommitFlags.RequireMeshDataCommit;
		}
		if ((commitFlags & CommitFlags.RequireBonesCommit) == CommitFlags.RequireBonesCommit)
		{
			mbSkinnedMeshRenderer.bones = mbBones.ToArray ();
		}
		if ((commitFlags & CommitFlags.RequireBindposesCommit) == CommitFlags.RequireBindposesCommit)
		{
			mbMesh.bindposes = mbBindposes.ToArray ();
		}
		if ((commitFlags & CommitFlags.RequireVerticesCommit) == CommitFlags.RequireVerticesCommit &&
			vertices.dataUsedBySomeMaterial)
		{
			mbMesh.vertices = vertices.asArray;
		}
		if ((commitFlags & CommitFlags.RequireTrianglesCommit) == CommitFlags.RequireTrianglesCommit) 
		{
			var num = materials.Keys.Count;
			mbMesh.subMeshCount = num;
			int matSubmeshIndex = 0;
			foreach (var mat in materials.Keys)
			{
				// Submesh i takes the i-th material key; the material array below follows the same
				// key order, so submesh and material stay paired.
				mbMesh.SetTriangles (materials[mat].ToArray (), matSubmeshIndex++);
			}
			mbMesh.RecalculateBounds ();
		}
		if ((commitFlags & CommitFlags.RequireMaterialsCommit) == CommitFlags.RequireMaterialsCommit || 
			(commitFlags & CommitFlags.RequireMaterialsUpdate) == CommitFlags.RequireMaterialsUpdate)
		{
			var num = materials.Keys.Count;
			int matSubmeshIndex = 0;
			var materialsArray = new Material[num];
			foreach (var mat in materials.Keys)
			{
				// The placeholder is handed to the renderer as null.
				if (mat.Equals (nullMaterial))
				{
					materialsArray[matSubmeshIndex] = null;
				}
				else
				{
					materialsArray[matSubmeshIndex] = mat;
				}
				matSubmeshIndex += 1;
			}
			if ((bundleFlags & BundleFlags.UseSkinning) == BundleFlags.UseSkinning)
			{
				mbSkinnedMeshRenderer.materials = materialsArray;
			}
			else
			{
				mbMeshRenderer.materials = materialsArray;
			}
		}
		if ((commitFlags & CommitFlags.RequireColorsCommit) == CommitFlags.RequireColorsCommit)
		{
			VertexData<Color> colors = GetVertexData<Color> (VertexDataType.Colors);
			// Each stream is only written when some added mesh supplied it, so the mesh gets no
			// buffer of default values.
			if (colors.dataUsedBySomeMaterial)
			{
				mbMesh.colors = colors.asArray;
			}
		}
		if ((commitFlags & CommitFlags.RequireUVsCommit) == CommitFlags.RequireUVsCommit)
		{
			VertexData<Vector2> uv = GetVertexData<Vector2> (VertexDataType.UV);
			if (uv.dataUsedBySomeMaterial)
			{
				mbMesh.uv = uv.asArray;
			}
		}
		if ((commitFlags & CommitFlags.RequireUVs1Commit) == CommitFlags.RequireUVs1Commit)
		{
			VertexData<Vector2> uv1 = GetVertexData<Vector2> (VertexDataType.UV1);
			if (uv1.dataUsedBySomeMaterial)
			{
				mbMesh.uv1 = uv1.asArray;
			}
		}
		if ((commitFlags & CommitFlags.RequireUVs2Commit) == CommitFlags.RequireUVs2Commit)
		{
			VertexData<Vector2> uv2 = GetVertexData<Vector2> (VertexDataType.UV2);
			if (uv2.dataUsedBySomeMaterial)
			{
				mbMesh.uv2 = uv2.asArray;
			}
		}
		if ((commitFlags & CommitFlags.RequireNormalsCommit) == CommitFlags.RequireNormalsCommit)
		{
			VertexData<Vector3> normals = GetVertexData<Vector3> (VertexDataType.Normals);
			if (normals.dataUsedBySomeMaterial)
			{
				mbMesh.normals = normals.asArray;
			}
		}
		if ((commitFlags & CommitFlags.RequireTangentsCommit) == CommitFlags.RequireTangentsCommit)
		{
			VertexData<Vector4> tangents = GetVertexData<Vector4> (VertexDataType.Tangents);
			if (tangents.dataUsedBySomeMaterial)
			{
				mbMesh.tangents = tangents.asArray;
			}
		}
		if ((commitFlags & CommitFlags.RequireBoneWeightsCommit) == CommitFlags.RequireBoneWeightsCommit)
		{
			VertexData<BoneWeight> boneWeights = GetVertexData<BoneWeight> (VertexDataType.BoneWeights);
			if (boneWeights.dataUsedBySomeMaterial)
			{
				mbMesh.boneWeights = boneWeights.asArray;
			}
		}

		mbMesh.Optimize ();
	}

	private bool TransformMatricesNotEqual (Matrix4x4 m1, Matrix4x4 m2)
	{
		return m1 != m2;
	}
}
