/*
 * Shows the district map under an orthographic camera that the player drags within limits set by
 * two border objects. Start pairs each profile map with its mesh under GlobalMap, adds a collider,
 * styles every district and queues a smooth move to the progress district. Each frame first eases
 * the camera toward any queued target, then applies drag motion and clamps to the limits. A press
 * followed by a tap raycasts into the map; picking an unlocked or special district that has a
 * scene selects it, restyles all districts, recentres the camera and opens that map's progress
 * menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalMapController : MonoHelper
{
    private enum DISTRICTS
    {
        PROGRESS = 0,
        NEXT,
        SPECIAL,
        COUNT
    }

    public Camera cam;

    /// <summary>
    /// Negative so the camera moves against the drag and the map follows the finger; it scales the
    /// pointer delta into the slide target.
    /// </summary>
    private const float SLIDING_SPEED = -4f;
    private const float SLIDING_SLOWDOWN_SPEED = 8f;
    private const float ZOOMING_SPEED = 5f;
    private const float POSITIONING_SPEED = 1f;
    private const float ZOOMING_SENS = -0.01f;

    /// <summary>
    /// Set on PRESS and consumed by TAP, so only a press-then-tap on the map itself selects a
    /// district; any release clears it.
    /// </summary>
    private bool _mapWasTouched = false;
    private UIManager _uiManager;
    private GameObject _borderTopLeft, _borderBottomRight;
    private Color _COLOR_PROGRESS = new Color(0, 0, 0, 0),
                  _COLOR_LOCKED = new Color(0, 0, 0, 0);
    /// <summary>
    /// Height in pixels kept clear at the top when the vertical limit is computed.
    /// </summary>
    private float _statusBarHeight;
    /// <summary>
    /// Orthographic sizes indexed by zoom level; SetZoom clamps indices into this array.
    /// </summary>
    private float[] _ZOOM_SCALES = new float[] { 100, 60 };

    private int _zoomCurIndex, _zoomTargetIndex;
    private float _zoomingTime, _positioningTime;
    /// <summary>
    /// Finger id of a second touch, -1 when none; a drag only pans the map while this is -1.
    /// </summary>
    private int _touches2ID = -1;
    /// <summary>
    /// _slideDelta is the target set by OnInput from each drag, and _slideSpeed is the value
    /// UpdateSliding turns into camera motion each frame.
    /// </summary>
    private Vector2 _slideDelta = Vector2.zero, _slideSpeed = Vector2.zero;
    private Vector3 _posTarget;
    /// <summary>
    /// True while UpdatePositioning eases the camera toward _posTarget; a drag cancels it.
    /// </summary>
    private bool _needToRepos;
    private int _touches1ID = -1;
    private Vector3 _topLeftLimit = new Vector3(), _bottomRightLimit = new Vector3();
    /// <summary>
    /// District highlighted by UpdateState; null until the first selection.
    /// </summary>
    private Transform _selectedDistrict;

    public DistrictStatus districtStatusPrefab;
    public FOW fow;
    /// <summary>
    /// Maps each district mesh to its profile progress entry; SelectDistrict uses it to reject hits
    /// on objects that are not districts.
    /// </summary>
    private Dictionary<Transform, CardMap> distictProgress = new Dictionary<Transform,CardMap>();

    private CardMap FindMap(string meshName)
    {
        foreach (CardMap inMap in GameManager.instance.profile.mapProgress)
        {
            if (inMap.data.meshInGlobalMap.Equals(meshName))
            {
                return inMap;
            }
        }

        return null;
    }

    void Awake()
    {
        _borderTopLeft = GameObject.Find("LimiterTopLeft");
        _borderBottomRight = GameObject.Find("LimiterBottomRight");
    }

    // Use this for initialization
    void Start()
    {
        //  Stop if no GameManager
        if (GameManager.instance == null)
        {
            // Without a GameManager nothing is set up, so the limits stay at zero and
            // UpdateSliding holds the camera at x and y zero.
            return;
        }

        foreach (CardMap map in GameManager.instance.profile.mapProgress)
        {
            // Maps whose mesh is not found under GlobalMap are left out and are never styled or
            // selectable; two maps naming the same mesh would make Add throw.
            Transform districtMesh = transform.FindChild("GlobalMap/" + map.data.meshInGlobalMap);
            if (districtMesh != null)
            {
                distictProgress.Add(districtMesh, map);
                // This collider is what the tap raycast in SendTouchEventToDistricts hits.
                districtMesh.gameObject.AddComponent<MeshCollider>();
            }
        }

        UpdateDistrictsStates();

        _zoomCurIndex = 0;
        _zoomTargetIndex = 0;
        _zoomingTime = 0;
        _posTarget = cam.transform.localPosition;
        _positioningTime = 0;
        _needToRepos = false;
        // Converts 20 UI units to pixels: a 640 px high screen with a UI camera 320 units high
        // gives 40.
        _statusBarHeight = 20 * Screen.height / Utils.GetUICameraHeight();
        // Limits are ready before the first UpdateSliding clamps the camera;
        // SetPositionToProgressMap only queues a target, and the move begins on the next Update.
        UpdateLimiters();
        SetPositionToProgressMap();

        if((MenuManager.instance != null))
        {
            MenuManager.instance.Refresh();
        }
    }

    public void UpdateDistrictsStates()
    {
        int index = 0;
        foreach (Transform tr in distictProgress.Keys)
        {
            UpdateState(tr, index++);
        }

        // Fog edits made by ClearFogAtPosition for every unlocked district are uploaded once here,
        // after all districts are styled.
        fow.ApplyChanges();
    }

    // Update is called once per frame
    void Update()
    {
        // The UIManager may not exist yet at Start, so it is searched for each frame until found,
        // and OnInput is registered only once.
        if (_uiManager == null)
        {
            _uiManager = (UIManager)FindObjectOfType(typeof(UIManager));
            if (_uiManager)
                _uiManager.AddMouseTouchPtrListener(OnInput);
        }
        // Positioning runs before sliding so the eased position is still clamped to the limits in
        // the same frame.
        UpdatePositioning();
        UpdateSliding();
    }

    void UpdateZoomControl()
    {
        // You could not zoom now, while a window is opened
        if (WindowManager.instance != null && WindowManager.instance.OpenedWindowCount() > 0)
            return;

        float delta = 0;

        foreach (Touch tc in Input.touches)
        {
            if (tc.phase == TouchPhase.Began)
            {
                // Set the first finger in touches1ID
                if (_touches1ID == -1 && tc.fingerId != _touches2ID) _touches1ID = tc.fingerId;
                // And the second finger in touches2ID
                else if (_touches2ID == -1 && tc.fingerId != _touches1ID) _touches2ID = tc.fingerId;
            }

            if (tc.phase == TouchPhase.Ended)
            {
                // The first finger or the second finger are going to end. Clean up.
                if (tc.fingerId == _touches1ID) _touches1ID = -1;
                if (tc.fingerId == _touches2ID) _touches2ID = -1;
            }

            // If we have two fingers
            if (_touches1ID != -1 && _touches2ID != -1)
            {
                Touch touch1 = Input.GetTouch(_touches1ID);
                Touch touch2 = Input.GetTouch(_touches2ID);

                float newDistance = (touch1.position - touch1.deltaPosition - (touch2.position - touch2.deltaPosition)).SqrMagnitude() - (touch1.position - touch2.position).SqrMagnitude();

                delta = newDistance * ZOOMING_SENS;
            }
        }

        if (delta > 100) SetZoom(_zoomCurIndex + 1);
        else if (delta < -100) SetZoom(_zoomCurIndex - 1);
    }

    public void SetZoom(int zoomIndex)
    {
        // Out-of-range levels are clamped: with two scales, 2 becomes 1 and -1 becomes 0.
        _zoomTargetIndex = Mathf.Clamp(zoomIndex, 0, _ZOOM_SCALES.Length - 1);
    }

    void UpdateZooming()
    {
        if (_zoomCurIndex != _zoomTargetIndex)
        {
            float curScale = LerpUpdateValue(_ZOOM_SCALES[_zoomCurIndex], _ZOOM_SCALES[_zoomTargetIndex], ref _zoomingTime, ZOOMING_SPEED);
            if (_zoomingTime >= 1)
            {
                _zoomCurIndex = _zoomTargetIndex;
                _zoomingTime = 0;
            }
            cam.orthographicSize = curScale;
            UpdateLimiters();
        }
    }

    /// <summary>
    /// Works out how far the camera may move so the screen edges stay inside the border objects:
    /// each border's screen offset from centre is shrunk by half the screen and divided by pixels
    /// per world unit. Example: borders at -1000 and +1000 px from centre, 20 world units apart, on
    /// an 800 px wide screen give 100 px per unit and x limits of -6 and +6.
    /// </summary>
    void UpdateLimiters()
    {
        // Find where to put limiters
        Vector3 topLeftPoint = cam.WorldToScreenPoint(_borderTopLeft.transform.position + cam.transform.position) - Utils.GetScreenSizeHalf();
        Vector3 bottomRightPoint = cam.WorldToScreenPoint(_borderBottomRight.transform.position + cam.transform.position) - Utils.GetScreenSizeHalf();
        // Convert World units to Screen units
        float unitsCoeff = (bottomRightPoint.x - topLeftPoint.x) / (_borderBottomRight.transform.position.x - _borderTopLeft.transform.position.x);

        // Save limit values
        _topLeftLimit.x = (topLeftPoint.x + (Screen.width / 2)) / unitsCoeff;
        _topLeftLimit.y = (topLeftPoint.y - (Screen.height / 2) + _statusBarHeight) / unitsCoeff;
        _bottomRightLimit.x = (bottomRightPoint.x - (Screen.width / 2)) / unitsCoeff;
        _bottomRightLimit.y = (bottomRightPoint.y + (Screen.height / 2)) / unitsCoeff;

        // A map narrower than the screen gives crossed limits; both are then set to zero, pinning
        // the camera at zero on that axis.
        if (_topLeftLimit.x > _bottomRightLimit.x)
        {
            // If width smaller than screen, then ignore it
            _topLeftLimit.x = 0;
            _bottomRightLimit.x = 0;
        }
        // Screen y grows upward, so a top limit below the bottom one means the map is shorter than
        // the screen.
        if (_topLeftLimit.y < _bottomRightLimit.y)
        {
            // If height smaller than screen, then ignore it
            _topLeftLimit.y = 0;
            _bottomRightLimit.y = 0;
        }
    }

    void UpdatePositioning()
    {
        if (_needToRepos)
        {
            Vector3 pos = cam.transform.localPosition;
            // Both calls advance the shared _positioningTime, so at speed 1 the move ends after
            // about half a second; the start value is the camera's current position each frame, so
            // the curve eases from wherever the camera is.
            pos.x = LerpUpdateValue(pos.x, _posTarget.x, ref _positioningTime, POSITIONING_SPEED);
            pos.y = LerpUpdateValue(pos.y, _posTarget.y, ref _positioningTime, POSITIONING_SPEED);

            if (_positioningTime >= 1)
                _needToRepos = false;

            cam.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// Samples SmoothStep at the current time, then advances time by speed times frame time; once
    /// time reaches 1 it returns the target, and callers reset time to 0 to begin a new transition.
    /// </summary>
    float LerpUpdateValue(float valStart, float valTarget, ref float time, float speed)
    {
        if (time < 1)
        {
            float curVal = Mathf.SmoothStep(valStart, valTarget, time);
            time += speed * Time.deltaTime;
            return curVal;
        }
        else
        {
            return valTarget;
        }
    }

    public void SetPosition(Vector3 position)
    {
        Vector3 pos = position;
        // Districts lie on the x-z plane while the camera pans in x-y, so z becomes y; both are
        // negated and scaled by this object's local scale, the same mapping UpdateState uses for
        // fog. The target's z is never read.
        pos.x = -position.x * this.transform.localScale.x;
        pos.y = -position.z * this.transform.localScale.z;
        _posTarget = pos;
        _needToRepos = true;
        _positioningTime = 0;
    }

    public void OnInput(POINTER_INFO ptr)
    {
        bool hasClickedSomething = (ptr.targetObj != null);
        // Pointer events that landed on a UI object, or arrive while the UI manager is disabled,
        // do not touch the map.
        if (!_uiManager.enabled || hasClickedSomething) return;
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.DRAG:
                if (_touches2ID == -1)
                {
                    // Dragging with one input
                    float dX = ptr.inputDelta.x;
                    float dY = ptr.inputDelta.y;
                    _slideDelta.x = dX * SLIDING_SPEED;
                    _slideDelta.y = dY * SLIDING_SPEED;
                    // Dragging takes over from any pending eased move.
                    _needToRepos = false;
                }
                break;
            case POINTER_INFO.INPUT_EVENT.PRESS:
                _mapWasTouched = true;
                break;
            case POINTER_INFO.INPUT_EVENT.TAP:
                if (_mapWasTouched)
                {
                    SendTouchEventToDistricts(ptr);
                }
                _mapWasTouched = false;
                break;
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
                _mapWasTouched = false;
                break;
        }
    }

    private void SendTouchEventToDistricts(POINTER_INFO ptr)
    {
        // Construct a ray from the current mouse coordinates
        Ray ray = cam.ScreenPointToRay(ptr.devicePos);
        // Find colisions with all objects, not just districts
        RaycastHit[] hits = Physics.RaycastAll(ray, 200.0f);

        foreach (RaycastHit hit in hits)
        {
            // For some reason also parent object are hitted
            Transform selectedDistrict = hit.collider.transform;

            if (selectedDistrict.renderer != null) // Works only with districts
            {
                SelectDistrict(selectedDistrict);
            }
        }
    }

    void UpdateSliding()
    {
        Vector3 pos = cam.transform.localPosition;
        Utils.UpdateValueSmooth(ref _slideSpeed.x, ref _slideDelta.x, SLIDING_SLOWDOWN_SPEED);
        // smoothDeltaTime keeps the slide steady across single slow frames.
        float dX = _slideSpeed.x * Time.smoothDeltaTime;
        pos.x = Mathf.Clamp(pos.x + dX, _topLeftLimit.x, _bottomRightLimit.x);

        Utils.UpdateValueSmooth(ref _slideSpeed.y, ref _slideDelta.y, SLIDING_SLOWDOWN_SPEED);
        float dY = _slideSpeed.y * Time.smoothDeltaTime;
        // Because screen y grows upward, the bottom limit is the smaller bound and comes first in
        // Clamp.
        pos.y = Mathf.Clamp(pos.y + dY, _bottomRightLimit.y, _topLeftLimit.y);

        cam.transform.localPosition = pos;
    }

    /// <summary>
    /// Defaults give the locked look: pattern 0.5, no inline glow, locked colour. Unlocked
    /// districts drop the pattern, take the progress colour and clear fog at their map position;
    /// the selected district then overrides with inline 0.7 and its own map colour, so a special
    /// district looks locked unless selected.
    /// </summary>
    void UpdateState(Transform tr, int index)
    {
        CardMap cardMap = distictProgress[tr];

        float intensity = 0;
        float scaleFactor = 0.5f;
        Color color = _COLOR_LOCKED;
        if (cardMap.status == CardMap.STATUS.UNLOCKED)
        {
            // Show more details and different color
            scaleFactor = 0;
            color = _COLOR_PROGRESS;

            // Discover district with fow
            fow.ClearFogAtPosition(-tr.localPosition.x * this.transform.localScale.x,
                                   -tr.localPosition.z * this.transform.localScale.z);

        }
        if (_selectedDistrict == tr)
        {
            intensity = 0.7f;
            color = cardMap.data.color.mapColor;
        }

        tr.renderer.material.SetFloat("_InlineIntensity", intensity);
        tr.renderer.material.SetFloat("_PatternIntensity", scaleFactor);
        tr.renderer.material.SetColor("_Color", color);

        // Unlocked indicator
        if (cardMap.status == CardMap.STATUS.UNLOCKED)
        {
            // An indicator already under the district is reused, otherwise one is created from the
            // prefab; SetData runs in both cases.
            DistrictStatus status = tr.GetComponentInChildren<DistrictStatus>();
            if (status == null)
            {
                status = this.CreatePrefab<DistrictStatus>(districtStatusPrefab);
            }
            status.SetData(tr, cardMap);
        }
        else
        {
            // Districts that are not unlocked lose any indicator left from an earlier update.
            DistrictStatus status = tr.GetComponentInChildren<DistrictStatus>();
            if (status != null)
            {
                DestroyObject(status.gameObject);
            }
        }
    }

    private Transform FindDistrictMesh(CardMap cardMap)
    {
        // Linear search by reference; returns null when no mesh was registered for the map.
        foreach (Transform mesh in distictProgress.Keys)
        {
            if (distictProgress[mesh] == cardMap)
            {
                return mesh;
            }
        }

        return null;
    }
    
    private void SetPositionToProgressMap()
    {
        CardMap progressCardMap = GameManager.instance.profile.GetProgressMap();
        // Expects the profile's progress map to have a mesh under GlobalMap; with none, meshPos is
        // null here.
        Transform meshPos = FindDistrictMesh(progressCardMap);
        SetPosition(meshPos.localPosition);
    }

    private void SelectDistrict(Transform selectedDistrict)
    {
        // Check if district mesh exits
        if (distictProgress.ContainsKey(selectedDistrict))
        {
            // Districts without a scene name cannot be selected, whatever their status.
            if(!string.IsNullOrEmpty(distictProgress[selectedDistrict].data.scene))
            {
                // Select only unlocked or special districts
                CardMap map = distictProgress[selectedDistrict];
                if (map.status == CardMap.STATUS.UNLOCKED || map.status == CardMap.STATUS.SPECIAL)
                {
                    // Selection is stored before restyling so UpdateState highlights the new
                    // district and drops the highlight from the previous one.
                    _selectedDistrict = selectedDistrict;
                    UpdateDistrictsStates();
                    SetPosition(_selectedDistrict.localPosition);
                    string mapId = map.data.id;
                    MenuManager.instance.ShowMapProgress(mapId);
                }
            }
        }
    }

    void OnDestroy()
    {
        // Removes the listener added in Update so the UI manager no longer calls into a destroyed
        // controller.
        if (_uiManager != null)
            _uiManager.RemoveMouseTouchPtrListener(OnInput);
    }
}
