/*
 * Turns a placed map building into an interactive object wrapped by its BuildingController. Init
 * must run first: it stores the data, looks up the scene managers, takes the geometry and info
 * pivots from the controller and then re-parents the model under the controller before calling the
 * virtual Setup hook. CalculateBoundBox fits the box collider to the model's renderers, and
 * SetGeometry reuses it when the model is swapped. LaunchReward and SetStatusPopupPosition are
 * helpers for subclasses that spawn reward effects or place popups over the building.
 */
using UnityEngine;
using Zenmetor.Localization;

public class Building : MonoHelper
{
	protected GameObject _model;
	protected GameObject _geometryNode;
	protected Material _material;
	protected GameManager _gameManager;
	protected MapController _mapController;
	protected MenuManager _menuManager;
	protected MapCameraController _mapCameraController;
	protected BuildingController _controller;
	protected PackedSprite _spriteIcon;
	protected Transform _pvtInfo;

	protected DataBuilding _data;

    public GameObject model
    {
        get { return _model; }
    }

	/// <summary>
	/// Needs a BuildingController on the same object; the geometry and info pivots it supplies are
	/// used by every later step.
	/// </summary>
	public void Init(DataBuilding data, GameObject geometry)
	{
		_data = data;
        _controller = gameObject.GetComponent<BuildingController>();
		
		// A missing GameManager leaves the field null, but MapController has no such check and
		// must exist.
		GameObject gmObject = GameObject.Find ("GameManager");
		if (gmObject != null)
		{
			_gameManager = gmObject.GetComponent<GameManager>();
		}
		
		_mapController = GameObject.Find("MapController").GetComponent<MapController>();
		_mapCameraController = ( MapCameraController ) Object.FindObjectOfType(typeof(MapCameraController ));
		_menuManager = MenuManager.instance;
		
		_geometryNode = _controller.geometry;
        _pvtInfo = _controller.pvtInfo;
		
		_spriteIcon = null;
		
		enabled = true;
		
		_model = geometry;
		WrapGeometryByController(geometry, gameObject);
		Setup();
	}
	
	/// <summary>
	/// The controller takes the geometry's parent and position, so the building stays where the
	/// model was placed.
	/// </summary>
	protected void WrapGeometryByController(GameObject geometry, GameObject controller)
	{
		controller.transform.parent = geometry.transform.parent;
		controller.transform.localPosition = geometry.transform.localPosition;
		
		Vector3 angles = geometry.transform.localEulerAngles;
		float roty = angles.y;
		angles.y = 0.0f;
		geometry.transform.localEulerAngles = angles;
		
		// The bounds are measured while the model's yaw is zeroed. The yaw is then applied to the
		// geometry node, which rotates the collider with the mesh.
		CalculateBoundBox();
		geometry.transform.parent = _geometryNode.transform;
		_geometryNode.transform.localEulerAngles = new Vector3(0.0f, roty, 0.0f);
		geometry.transform.localPosition = Vector3.zero;
		
		controller.name = geometry.name;
	}
	
	protected virtual void Setup()
	{
	}

	protected void CalculateBoundBox()
	{
		// Needs a BoxCollider on the geometry node and _model already set. If the model has no
		// renderers, the collider and info pivot keep their values.
		BoxCollider box = _geometryNode.GetComponent<BoxCollider>();
		
		Renderer[] rends = _model.GetComponentsInChildren<Renderer>();
		if (rends.Length > 0)
		{
			Bounds bounds = rends[0].bounds;
			Vector3 centerReal = Vector3.zero;
			foreach (Renderer child in rends)
			{
				bounds.Encapsulate(child.bounds);
                centerReal += child.transform.position;
			}
			centerReal /= rends.Length;
            centerReal -= _model.transform.position;
			
			// The box center is the combined renderer bounds center, taken as an offset from the
			// model's world position.
			centerReal = bounds.center - _model.transform.position;
			
			// Move info
			box.center = centerReal;
			box.size  = bounds.size;
			// Lifts the info pivot to the model's height so the info sits on top of it.
			Vector3 infoPos = _pvtInfo.localPosition;
			infoPos.y = bounds.size.y;
			_pvtInfo.localPosition = infoPos;
		}
	}
	
	public virtual void OnPointerPressed()
	{
	}
	
	/// <summary>
	/// Destroys the old model first. The new model is measured in its current world pose before it
	/// is re-parented, and it keeps its local rotation.
	/// </summary>
	protected void SetGeometry(GameObject go)
	{
		if (_model != null)
		{
			Destroy(_model);
		}
		
		_model = go;
		CalculateBoundBox();
		Vector3 angles = go.transform.localEulerAngles;
		go.transform.parent = _geometryNode.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localEulerAngles = angles;
	}
	
	protected virtual void Update()
	{
	}

    protected void LaunchReward(GameObject rewardPrefab, Transform parent, Money money, Money moneyBonus, int xp, int xpBonus)
    {
        GameObject rewardObj = (GameObject) Instantiate(rewardPrefab);
        MulticurrencyWidget widget = rewardObj.GetComponentInChildren<MulticurrencyWidget>();
		
		if (widget != null)
		{
			widget.SetValues(money.soft, moneyBonus.soft,
                money.hard, moneyBonus.hard, xp, xpBonus);
		}
		else
		{
			// The prefab needs an Animation with a clip, because its length sets the destroy
			// delay.
			rewardObj.renderer.enabled = false;
		}
		
		DestroyObject(rewardObj, rewardObj.animation.clip.length);
        Utils.SetParent(rewardObj.transform, parent);        
		rewardObj.animation.Play();
    }

    protected void SetStatusPopupPosition(WindowBase window)
    {
        Camera camera = GameObject.Find("MapCamera").GetComponent<Camera>();
        Vector3 pos = camera.WorldToScreenPoint(gameObject.transform.position);

        // Convert to UI-camera-position - problem with realtive position (0.5, 0.5)
        pos.z = window.transform.localPosition.z;
        // Screen coordinates are remapped so the center becomes 0. For example, x 768 on a screen
        // 1024 wide gives 768/1024-0.5 = 0.25, and times a UI width of 960 that is 240.
        pos.x = Utils.GetUICameraWidth() * (pos.x / Screen.width - 0.5f);
        pos.y = Utils.GetUICameraHeight() * (pos.y / Screen.height - 0.5f);

        // Fix position by border
        float width = Utils.GetUICameraWidth() / 2.0f;
        float height = Utils.GetUICameraHeight() / 2.0f;
        float winWidth = window.GetSize().x;
        float winHeight = window.GetSize().y;
        // Clamps the window inside the screen. With a half width of 480 and a window 200 wide, any
        // x above 380 becomes 380.
        if (pos.x + winWidth / 2.0f > width)
        {
            pos.x = width - winWidth / 2.0f;
        }
        if (pos.x - winWidth / 2.0f < -width)
        {
            pos.x = -width + winWidth / 2.0f;
        }
        if (pos.y + winHeight / 2.0f > height)
        {
            pos.y = height - winHeight / 2.0f;
        }
        if (pos.y - winHeight / 2.0f < -height)
        {
            pos.y = -height + winHeight / 2.0f;
        }

        window.transform.localPosition = pos;
    }
}
