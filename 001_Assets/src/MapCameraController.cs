/*
 * Pans a map camera with one-finger drags and zooms it with two-finger pinches, letting it stretch
 * a little past its edges. Awake puts the camera under a new pivot object: the pivot's local x and
 * z carry the pan, and the camera's local z carries the zoom. Drags and taps come through the UI
 * manager's pointer listener. Update polls raw touches for pinches, eases zoom and slide speed,
 * then clamps the pan to a range rebuilt each frame from three limiter objects in the scene. All
 * input is ignored while a window is open.
 */
using UnityEngine;

public class MapCameraController : MonoBehaviour 
{
	/// <summary>
	/// Limits for the camera's local z; the lower value is the farthest zoom-out and the upper
	/// value the closest zoom-in.
	/// </summary>
	public MinMax zoomRange = new MinMax(-267, -167);
	
	private Camera _camera;
	private MinMax xRange = new MinMax(0, 0);
	private MinMax zRange = new MinMax(0, 0);
	
	/// <summary>
	/// Overshoot allowed past the resting area, with x used for the x axis and y for the z axis.
	/// xRange and zRange are the hard limits, and the resting area is those ranges shrunk by this
	/// amount on each side.
	/// </summary>
	private Vector2 _elasticity = new Vector2(25.0f, 10.0f);
	/// <summary>
	/// A value of -1 means no finger is tracked in that slot. A tracked second finger turns drag
	/// panning off.
	/// </summary>
	private int _touches1ID = -1;
	private int _touches2ID = -1;
	/// <summary>
	/// Negative, so the map follows the finger: dragging right moves the pivot left.
	/// </summary>
	private const float SLIDING_SPEED = -5.5f;
	private const float SLIDING_SLOWDOWN_SPEED = 8.0f;
	private const float ZOOMING_SLOWDOWN_SPEED = 8.0f;
	private const float SAMPLE_ASPECT = 1.3333334f;
	/// <summary>
	/// Locks a drag to one axis when that axis is more than 1.5 times the other; otherwise both
	/// axes move.
	/// </summary>
	private const float SLIDING_TOLERANCE = 1.5f;
	/// <summary>
	/// Height in UI camera units cut from the top of the view when computing the far z limit.
	/// </summary>
	private const float STATUS_BAR_HEIGHT = 15.0f;
	/// <summary>
	/// Target slide speed set by drags; _slideSpeed is eased toward it each frame through
	/// Utils.UpdateValueSmooth.
	/// </summary>
	private Vector2 _slideDelta = Vector2.zero;
	private Vector2 _slideSpeed = Vector2.zero;
	private const float ZOOMING_SPEED = -0.05f;
	private const float MAGNET_FORCE = 10.0f;
    /// <summary>
    /// Last position and smoothed delta for each tracked finger. Finger 1's pair is shared by drag
    /// panning and pinch zooming.
    /// </summary>
    private Vector2 previousPosition1 = new Vector2();
    private Vector2 previousDelta1 = new Vector2();
    private Vector2 previousPosition2 = new Vector2();
    private Vector2 previousDelta2 = new Vector2();
	private float _zoomingSpeed;
	private float _zoomDelta;
	/// <summary>
	/// Set on press. A tap is passed to buildings only if a press came first, and the magnet
	/// pull-back stays off while this is set.
	/// </summary>
	private bool _mapWasTouched;
	
	private GameObject _pvtCamera;
	private GameObject _borderLeft;
	private GameObject _borderRight;
	private GameObject _borderLeftBottom;

    /// <summary>
    /// Averages the raw movement with the previous smoothed delta, then clamps each axis to ±85.
    /// For example, a previous delta of (10,0) and a move of (30,0) give (20,0); a move of 300
    /// gives 155, which is clamped to 85.
    /// </summary>
    public Vector2 GetTouchDelta(Vector2 targetPos, Vector2 prevPos, Vector2 prevDelta)
    {
        Vector2 posDelta = targetPos - prevPos;
        posDelta = Vector2.Lerp(prevDelta, posDelta, 0.5f);
        posDelta.x = Mathf.Clamp(posDelta.x, -85, 85);
        posDelta.y = Mathf.Clamp(posDelta.y, -85, 85);
        return posDelta;
    }

	private UIManager uiManager
	{
		get
		{
			return WindowManager.uiManagerInstance;
		}
	}

	/// <summary>
	/// The pivot takes the camera's rotation, and the camera becomes its child at local x and y of
	/// zero, keeping its z. This means zooming only touches the camera's local z. The ranges start
	/// at ±elasticity until RecalculateCameraMovementRange replaces them.
	/// </summary>
	void Awake()
	{
		_camera = GetComponent<Camera>();

		_pvtCamera = new GameObject("PvtCamera");
		_pvtCamera.transform.localRotation = _camera.transform.localRotation;
		_camera.transform.parent = _pvtCamera.transform;
		_camera.transform.localPosition = new Vector3(0.0f, 0.0f, _camera.transform.localPosition.z);
		
		_mapWasTouched = false;
		
		xRange.min = -_elasticity.x;
		xRange.max = _elasticity.x;
		
		zRange.min = -_elasticity.y;
		zRange.max = _elasticity.y;
		
		_borderLeft = GameObject.Find("LimiterLeft");
		_borderRight = GameObject.Find("LimiterRight");
		_borderLeftBottom = GameObject.Find("LimiterLeftBottom");
	}
	
	void Start()
	{
		_camera.nearClipPlane = 3.9f;
		
		if(uiManager)
		{
			uiManager.AddMouseTouchPtrListener(OnInput);
		}
	}
	
	void Update()
	{
        UpdateCameraPosition();
	}
	
	void OnDestroy()
	{
		if(uiManager != null)
		{
			uiManager.RemoveMouseTouchPtrListener(OnInput);
		}
	}
	
	public void OnInput(POINTER_INFO ptr)
	{
		bool isObjectClicked = ptr.targetObj != null;
		// Presses that land on an object, presses while the UI manager is disabled, and presses
		// while any window is open never move the map.
		if (!uiManager.enabled || isObjectClicked || (WindowManager.instance && WindowManager.instance.OpenedWindowCount() > 0))
		{
			return;
		}
		
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.DRAG: 
		{
			// Pans only while no second finger is tracked; pinches are handled in
			// UpdateZoomControl.
			if (_touches2ID == -1)
			{
	            Vector2 pos = Vector2.zero;
	            pos.x = ptr.devicePos.x;
	            pos.y = ptr.devicePos.y;
				
	            previousDelta1 = GetTouchDelta(pos, previousPosition1, previousDelta1);
	            previousPosition1 = pos;

	            float xDelta = previousDelta1.x;
	            float yDelta = previousDelta1.y;
				
	            if(Mathf.Abs(xDelta) > Mathf.Abs(yDelta * SLIDING_TOLERANCE))
	            {
					yDelta = 0.0f;
	            }
				else if(Mathf.Abs(yDelta) > Mathf.Abs(xDelta * SLIDING_TOLERANCE))
				{
					xDelta = 0.0f;
				}
				
	            _slideDelta.x = xDelta * SLIDING_SPEED;
	            _slideDelta.y = yDelta * SLIDING_SPEED;
			}
		}
		break;
		
		case POINTER_INFO.INPUT_EVENT.PRESS:
		{
			_mapWasTouched = true;
		}
		break;
		
		case POINTER_INFO.INPUT_EVENT.TAP:
		{
			if(_mapWasTouched)
			{
				SendTouchEventToBuilding(ptr);			
			}
			_mapWasTouched = false;
		}
		break;
		case POINTER_INFO.INPUT_EVENT.RELEASE:
		case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
		{
			_mapWasTouched = false;
			// Clearing the second finger here lets one-finger dragging pan again.
			_touches2ID = -1;
		}
		break;
		}
	}
	
	/// <summary>
	/// Raycasts from Camera.main and looks for a Building on the parent of the collider it hits,
	/// not on the collider itself.
	/// </summary>
	private void SendTouchEventToBuilding(POINTER_INFO ptr)
	{
		if(Camera.main != null)
		{
			Ray ray = Camera.main.ScreenPointToRay(ptr.devicePos);
			RaycastHit hit;
			if(Physics.Raycast(ray, out hit))
			{
				Transform transform = hit.collider.transform.parent;
				if(transform)
				{
					Building building = transform.GetComponent<Building>();
					if(building)
					{
						building.OnPointerPressed();
					}
				}
			}
		}

	}

	/// <summary>
	/// Damps outward motion once it passes the soft edge (valMax - dValMax) and caps it at the hard
	/// edge valMax. For example, with val 25, dVal 4, valMax 30, dValMax 10 and dir 1, the soft
	/// edge is 20 and the overshoot is 5, so dSlide = 4 * (1 - 5/10) = 2. For the lower edge,
	/// callers pass a negative dValMax and dir -1.
	/// </summary>
	private float GetForceOffset(float val, float dVal, float valMax, float dValMax, float dir)
	{
		float dSlide = dVal;

		float nextVal = val + dVal;
		valMax -= dValMax;
		
		if((nextVal * dir) > (valMax * dir) && Mathf.Sign(dVal) == dir)
		{
			float slideDif = (val * dir) > (valMax * dir) ? dVal : nextVal - valMax;
			float elasticDif = (val - valMax) * dir > 0 ? val - valMax : 0.0f;
			dSlide = slideDif * (1.0f - elasticDif / dValMax);
		}

		// Hard stop, so the position never ends up past the limit passed in.
		if((val + dSlide) * dir > (valMax + dValMax) * dir)
		{
			dSlide = valMax + dValMax - val;
		}
		return dSlide;
	}
	/// <summary>
	/// Beyond the edge in direction dir, moves back by the fraction force of the gap. For example,
	/// val 28, range 20 and force 0.16 give 26.72.
	/// </summary>
	private float ApplyMagnetForce(float val, float range, float force, float dir)
	{
		if((val * dir) > (range * dir))
		{
			val += (range - val) * force;
		}
		return val;
	}

	private void UpdateSliding()
	{
		// Ranges are rebuilt first because they depend on the current pivot position and zoom.
		RecalculateCameraMovementRange();
		
		Vector3 pos = _pvtCamera.transform.localPosition;
		
		Utils.UpdateValueSmooth(ref _slideSpeed.x, ref _slideDelta.x, SLIDING_SLOWDOWN_SPEED);
		float xDelta = _slideSpeed.x * Time.smoothDeltaTime;
		xDelta = GetForceOffset(pos.x, xDelta, xRange.max, _elasticity.x, 1.0f);
		xDelta = GetForceOffset(pos.x, xDelta, xRange.min, -_elasticity.x, -1.0f);
		pos.x += xDelta;
		
		Utils.UpdateValueSmooth(ref _slideSpeed.y, ref _slideDelta.y, SLIDING_SLOWDOWN_SPEED);
		float zDelta = _slideSpeed.y * Time.smoothDeltaTime;
		zDelta = GetForceOffset(pos.z, zDelta, zRange.max, _elasticity.y, 1.0f);
		zDelta = GetForceOffset(pos.z, zDelta, zRange.min, -_elasticity.y, -1.0f);
		pos.z += zDelta;

		if(!_mapWasTouched)
		{
			// Capped at 1, so one frame can at most land exactly on the resting edge and never
			// past it.
			float magForce = Time.smoothDeltaTime * MAGNET_FORCE;
			magForce = magForce < 1.0f ? magForce : 1.0f;
			pos.x = ApplyMagnetForce(pos.x, xRange.max - _elasticity.x, magForce, 1.0f);
			pos.x = ApplyMagnetForce(pos.x, xRange.min + _elasticity.x, magForce, -1.0f);
			pos.z = ApplyMagnetForce(pos.z, zRange.max - _elasticity.y, magForce, 1.0f);
			pos.z = ApplyMagnetForce(pos.z, zRange.min + _elasticity.y, magForce, -1.0f);
		}

		_pvtCamera.transform.localPosition = pos;
	}
	
	/// <summary>
	/// For x, s is world units per screen pixel between the two limiters. For example, if the left
	/// limiter sits at screen x 100 with s 0.5 and pivot x 0, min is 50: moving 50 units right
	/// brings that limiter to the screen's left edge. Max does the same so the right limiter
	/// reaches Screen.width.
	/// </summary>
	private void RecalculateCameraMovementRange()
	{
		Vector3 pos = _pvtCamera.transform.localPosition;
		
		if(_borderLeft != null && _borderRight != null)
		{
			Vector3 posBorderLeft = _camera.WorldToScreenPoint(_borderLeft.transform.position);
			Vector3 posBorderRight = _camera.WorldToScreenPoint(_borderRight.transform.position);

			float s = (_borderRight.transform.position.x - _borderLeft.transform.position.x) / (posBorderRight.x - posBorderLeft.x);
			xRange.min = pos.x + (posBorderLeft.x * s);
			xRange.max = pos.x + ((posBorderRight.x - Screen.width) * s);
		}
		
		// The angle from vertical to the lower frustum edge is 90 - pitch - fov/2. Its tangent
		// times the camera's height above the limiter gives the ground distance ahead.
		// cameraDistance then turns a camera-position limit into a pivot limit.
		if(_borderLeftBottom != null && _borderLeft != null)
		{
			float cameraDistance = _camera.transform.position.z - _pvtCamera.transform.position.z;
			float dist = _camera.transform.position.y - _borderLeftBottom.transform.position.y;
			float ang = 90.0f - _pvtCamera.transform.eulerAngles.x - _camera.fieldOfView * 0.5f;
			
			float rad = (Mathf.Tan(Mathf.Deg2Rad * ang)) * dist;
			zRange.min = _borderLeftBottom.transform.position.z - rad - cameraDistance;
			
			// The upper frustum edge is lowered by the status bar's share of the field of view.
			float angle = _camera.fieldOfView * STATUS_BAR_HEIGHT / Utils.GetUICameraHeight();
			ang = 90.0f - _pvtCamera.transform.eulerAngles.x + _camera.fieldOfView * 0.5f - angle;
			float rad1 = (Mathf.Tan(Mathf.Deg2Rad * ang)) * dist;
			zRange.max = _borderLeft.transform.position.z - rad1 - cameraDistance;
		}
	}
	
	/// <summary>
	/// Tracks up to two fingers by fingerId, with a new finger taking the first free slot. Pinch
	/// compares the squared distance between the previous positions with the current squared
	/// distance. For example, fingers going from 100 apart to 120 apart give 10000 - 14400 = -4400,
	/// times -0.05, which is +220 toward the closest zoom.
	/// </summary>
	private void UpdateZoomControl()
	{
		if(null == WindowManager.instance || WindowManager.instance.OpenedWindowCount() > 0 
			|| !uiManager.enabled || uiManager.DidAnyPointerHitUI())
		{
			return;
		}
		
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Began)
			{
	            if (_touches1ID == -1 && touch.fingerId != _touches2ID)
				{
	                _touches1ID = touch.fingerId;
	                previousPosition1 = touch.position;
	                previousDelta1 = Vector3.zero;
	            }
				else if (_touches2ID == -1 && touch.fingerId != _touches1ID)
				{
	                _touches2ID = touch.fingerId;
	                previousPosition2 = touch.position;
	                previousDelta2 = Vector3.zero;
	            }
			}
			
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				if (touch.fingerId == _touches1ID)
				{
					_touches1ID = -1;
				}
				
				if (touch.fingerId == _touches2ID)
				{
					_touches2ID = -1;
				}
			}

			int index1 = FindTouchIndex(_touches1ID);
			int index2 = FindTouchIndex(_touches2ID);
			if (index1 != -1 && index2 != -1)
			{
	            Touch touch1 = Input.GetTouch(index1);
	            Touch touch2 = Input.GetTouch(index2);

                previousDelta1 = GetTouchDelta(touch1.position, previousPosition1, previousDelta1);
                previousPosition1 = touch1.position;

                previousDelta2 = GetTouchDelta(touch2.position, previousPosition2, previousDelta2);
                previousPosition2 = touch2.position;

                float deltaSM = (touch1.position - previousDelta1 - (touch2.position - previousDelta2)).SqrMagnitude()
					- (touch1.position - touch2.position).SqrMagnitude();
	            _zoomDelta = deltaSM * ZOOMING_SPEED;
			}
		}
	}
	
	/// <summary>
	/// Returns -1 both for an untracked slot and for a finger that is no longer among the current
	/// touches.
	/// </summary>
	private int FindTouchIndex(int fingerId)
	{
		if (fingerId == -1)
		{
			return -1;
		}
		for (int j = 0; j < Input.touchCount; j++)
		{
			if (Input.GetTouch(j).fingerId == fingerId)
			{
				return j;
			}
		}
		return -1;
	}

	/// <summary>
	/// Zoom is eased, then clamped to zoomRange on every frame.
	/// </summary>
	private void UpdateZooming()
	{
		Utils.UpdateValueSmooth(ref _zoomingSpeed, ref _zoomDelta, ZOOMING_SLOWDOWN_SPEED);
		Vector3 pos = _camera.transform.localPosition;
		pos.z += _zoomingSpeed * Time.smoothDeltaTime;
		pos.z = Mathf.Max(pos.z, zoomRange.min);
		pos.z = Mathf.Min(pos.z, zoomRange.max);
		_camera.transform.localPosition = pos;
	}

	/// <summary>
	/// Looks up the scene object whose name is the house's geometry string.
	/// </summary>
	public void SetPositionToCurHouse()
	{
		CardMap map = GameManager.instance.GetCurrentMap();
		CardHouse house = map.GetCurHouse();
		if (house != null)
		{
			GameObject houseObj = GameObject.Find(house.data.geometry);
			SetPositionTo(houseObj);
		}
	}
	
	public void UpdateCameraPosition()
	{
		UpdateZoomControl();
		UpdateZooming();
		UpdateSliding();
	}

	/// <summary>
	/// Sets z first, then rebuilds the ranges because the x limits depend on the pivot's position,
	/// and only then clamps x.
	/// </summary>
	public void SetPositionTo(GameObject obj)
	{
		Vector3 pos = _camera.transform.localPosition;
		pos.z = Mathf.Clamp(obj.transform.position.z, zRange.min + _elasticity.y, zRange.max - _elasticity.y);
		_pvtCamera.transform.localPosition = pos;
		RecalculateCameraMovementRange();
		pos.x = Mathf.Clamp(obj.transform.position.x, xRange.min + _elasticity.x, xRange.max - _elasticity.x);
		_pvtCamera.transform.localPosition = pos;
	}

    /// <summary>
    /// Jumps straight to the closest zoom and rebuilds the ranges for that view, then positions the
    /// pivot the same way as SetPositionTo.
    /// </summary>
    public void ZoomInToObject(GameObject obj)
    {
        //zoom in
        Vector3 pos = _camera.transform.localPosition;
        pos.z = zoomRange.max;
        _camera.transform.localPosition = pos;
        RecalculateCameraMovementRange();

		pos = _pvtCamera.transform.localPosition;
        pos.z = Mathf.Clamp(obj.transform.position.z, zRange.min + _elasticity.y, zRange.max - _elasticity.y);
        _pvtCamera.transform.localPosition = pos;
        RecalculateCameraMovementRange();
        pos.x = Mathf.Clamp(obj.transform.position.x, xRange.min + _elasticity.x, xRange.max - _elasticity.x);
        _pvtCamera.transform.localPosition = pos;
    }

	/// <summary>
	/// Jumps immediately; the eased zoom speed is left as it was.
	/// </summary>
	public void ZoomOut()
	{
		Vector3 pos = _camera.transform.localPosition;
		pos.z = zoomRange.min;
		_camera.transform.localPosition = pos;
	}
}
