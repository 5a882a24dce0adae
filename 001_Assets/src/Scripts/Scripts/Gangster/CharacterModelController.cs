/*
 * Builds a character from an Equipment list and then hands it to the base animation setup. Each
 * item's prefab is loaded from Resources and sorted by type. A DataClothSkeleton becomes _model,
 * parts with skinned meshes are parented to this object, and solid parts hang on the bone named by
 * their equipPlace, with weapons kept in three slots. Materials are swapped through the shared
 * MaterialsStore, and SetOutlineShader toggles the outline variants. When a BatchHierarchy is
 * present, this object's SkinnedMeshRenderer is hidden after batching and shown again in
 * LateUpdate once its bones are remapped onto _model.
 */
using System;
using UnityEngine;

public class CharacterModelController : AnimationModelController
{
	public string defaultGangster = string.Empty;
	public Equipment _equipment;
	public Shader normalShader;
	public Shader normalOutlineShader;
	public Shader normalSkinShader;
	public Shader normalSkinOutlineShader;
	protected GameObject _weaponModel;
	protected GameObject _dualModel;
	protected MeshRenderer[] _weaponMeshes;
	protected MeshRenderer[] _dualMeshes;
	protected GameObject _actionWeaponModel;
	protected MaterialsStore _sceneMaterials;
	private Material _otherMaterial;
	private bool _replaced;
	private int counter;
	public GameObject WeaponModel
	{
		get { return _weaponModel; }
	}

	public GameObject DualModel
	{
		get { return _dualModel; }
	}

	public GameObject ActionWeaponModel
	{
		get { return _actionWeaponModel; }
	}

	public GameObject Model
	{
		get
		{
			return _model;
		}
	}

    private void Awake()
    {
    }

    private void Start()
    {
    }

    public void Init(Equipment e, MaterialsStore sceneMaterials)
    {
        defaultGangster = null;
        _sceneMaterials = sceneMaterials;
        _equipment = e;
		// Assembly must finish first, since InitAnimationList reads the Animation on the skeleton
		// that AssembleModel stored in _model.
		AssembleModel();
		InitAnimationList();
	}

	private bool HasNaturalColor(string materialName)
	{
		return true;
	}

	private void SetShader(DataEquippable item, Renderer mesh)
	{
		// sharedMaterials hands back an array copy, so the edited array has to be assigned back
		// for the swap to apply.
		Material[] materials = mesh.renderer.sharedMaterials;
	    for (int i = 0; i < materials.Length; ++i)
	    {
	        // Empty slots and ShotEffect materials are left as they are; every other slot gets the
	        // store's skin-shader variant with a black colour.
	        if (!materials[i]
	            || materials[i].name.Contains("ShotEffect"))
	            continue;
				materials[i] = _sceneMaterials.FindMaterial(materials[i], normalSkinShader, Color.black);
		}
        mesh.renderer.sharedMaterials = materials;
	}

	private void SetOutlineShader(Renderer mesh, bool turnOn)
	{
		Material[] materials = mesh.renderer.sharedMaterials;
		for (int i = 0; i < materials.Length; ++i)
		{
			if (!materials[i]
				|| materials[i].name.Contains("ShotEffect"))
				continue;

			// Skin is detected from the material's current shader, so toggling works from either
			// state: skin switches between its two skin shaders, and everything else between the
			// plain pair.
			bool isSkin = materials[i].shader == normalSkinOutlineShader
						|| materials[i].shader == normalSkinShader;

			Shader shader = isSkin
				? (turnOn ? normalSkinOutlineShader : normalSkinShader)
				: (turnOn ? normalOutlineShader : normalShader);

		    // Skin materials carry their _Color into the new variant, while other materials get
		    // black.
		    materials[i] = _sceneMaterials.FindMaterial(materials[i], shader, isSkin && materials[i].HasProperty("_Color") ? materials[i].GetColor("_Color") : Color.black);
		}
	    mesh.renderer.sharedMaterials = materials;
	}

	private void SetMeshOtherMatarial(Renderer mesh)
	{
		// Uses the override loaded by InitMaterialsFromItem for the same item, so it must run
		// after that call. With no override, the meshes keep their materials.
		if (_otherMaterial)
		{
			Material[] materials = mesh.renderer.materials;
			for (int i = 0; i < materials.Length; ++i)
			{
				if (materials[i])
				{
					materials[i] = _otherMaterial;
				}
			}
			mesh.renderer.materials = materials;
		}
	}

	private void InitMaterialsFromItem(DataEquippable item)
	{
		if (item.assetMaterialPath != string.Empty)
		{
		    _otherMaterial = Resources.Load(item.assetMaterialPath) as Material;
        }
		else
		{
			// Clearing the override stops one item's material from carrying over to the next item.
			_otherMaterial = null;
		}
	}

	private void LoadAndTuneBodyPartByType(DataEquippable item)
	{
		if (item != null)
		{
			InitMaterialsFromItem(item);
			GameObject bodyPartBundle = Resources.Load(item.assetPath) as GameObject;
			if (!bodyPartBundle)
            {
                // An item whose prefab fails to load is skipped, so the character is built without
                // it.
                return;
            }

            GameObject inst = (GameObject)Instantiate(bodyPartBundle);

            // The type check is exact, so only DataClothSkeleton itself, not a subtype, becomes
            // the skeleton.
            if (item.GetType() == typeof(DataClothSkeleton))
            {
                TuneSkeleton(inst);
            }
            else
            {
                // A part is treated as skinned if any SkinnedMeshRenderer exists anywhere in its
                // hierarchy.
                if (inst.GetComponentsInChildren<SkinnedMeshRenderer>().Length > 0)
                {
                    TuneSkinnedBodyPart(item, inst);
                }
                else
                {
                    TuneSolidBodyPart(item, inst);
                }
            }

            // The reset runs after parenting, so the part sits at its parent's origin. A solid
            // part with no matching bone stays unparented at the world origin.
            inst.transform.localPosition = Vector3.zero;
			inst.transform.localRotation = Quaternion.identity;
		}
	}

    private void TuneSkeleton(GameObject go)
    {
        _model = go;
		go.transform.parent = this.transform;
    }

    private void TuneSkinnedBodyPart(DataEquippable item, GameObject go)
    {
		// Requires an Animation on the part; its default "Take 001" clip is dropped.
		if (go.animation.clip.name == "Take 001")
        {
            go.animation.clip = null;
            go.animation.RemoveClip("Take 001");
        }
        SkinnedMeshRenderer[] renderers = go.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer mesh in renderers)
        {
			// Keeps the bounds updating while the mesh is off screen.
			mesh.updateWhenOffscreen = true;
            SetMeshOtherMatarial(mesh);
            SetShader(item, mesh);
        }
        go.transform.parent = this.transform;
    }

    private void TuneSolidBodyPart(DataEquippable item, GameObject go)
    {
        if (item.GetType() == typeof(DataWeapon))
        {
            // The first weapon fills _weaponModel. A later one whose equipPlace contains "2" fills
            // _dualModel, if that slot is still free. Any other weapon overwrites
            // _actionWeaponModel, so the last one wins.
            if (_weaponModel == null)
            {
                _weaponModel = go;
                _weaponMeshes = go.GetComponentsInChildren<MeshRenderer>();
            }
            else if (_dualModel == null && item.equipPlace.Contains("2"))
            {
                _dualModel = go;
                _dualMeshes = go.GetComponentsInChildren<MeshRenderer>();
            }
            else
            {
                _actionWeaponModel = go;
            }
        }

        MeshRenderer[] renderers = go.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer mesh in renderers)
        {
            SetMeshOtherMatarial(mesh);
            SetShader(item, mesh);
        }

        // Model.transform requires the skeleton to appear earlier in equipment.items than any
        // solid part.
        Transform bone = Utils.GetChild(item.equipPlace, Model.transform);
        if (bone)
        {
            go.transform.parent = bone;
        }
    }

    public void SetOutlineShader(bool turnOn)
	{
		// Covers this object's own SkinnedMeshRenderer, every MeshRenderer under the skeleton, and
		// the cached weapon and dual meshes.
		SkinnedMeshRenderer smesh = GetComponent<SkinnedMeshRenderer>();
		SetOutlineShader(smesh, turnOn);

		MeshRenderer[] _meshes = _model.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer _mesh in _meshes)
		{
			SetOutlineShader(_mesh, turnOn);
		}

		if (_weaponMeshes != null)
		{
		    foreach (MeshRenderer item in _weaponMeshes)
		    {
				SetOutlineShader(item, turnOn);
			}
		}

		if (_dualMeshes != null)
		{
		    foreach (MeshRenderer item in _dualMeshes)
		    {
		        SetOutlineShader(item, turnOn);
			}
        }
    }

    private void AssembleModel()
    {
        if (_equipment == null)
        {
            return;
        }

        // create gangster model
        foreach (DataEquippable item in _equipment.items)
        {
            LoadAndTuneBodyPartByType(item);
        }

        // Batching replaces the visible mesh, so this object's own renderer stays off until
        // LateUpdate restores it.
        if (GetComponent<BatchHierarchy>())
        {
			GetComponent<BatchHierarchy>().Batch();
			GetComponent<SkinnedMeshRenderer>().enabled = false;
        }
    }

	private void LateUpdate()
	{
		// counter passes 1 on the second LateUpdate. The renderer is then enabled and its bones
		// remapped to _model, which happens only once because _replaced is set. This expects a
		// SkinnedMeshRenderer on this object.
		if (!_replaced)
		{
			counter++;
			if (counter > 1)
			{
				GetComponent<SkinnedMeshRenderer>().enabled = true;
				Utils.ReplaceBonesByRootBones(GetComponent<SkinnedMeshRenderer>(), _model);
				_replaced = true;
			}
		}
	}
}
