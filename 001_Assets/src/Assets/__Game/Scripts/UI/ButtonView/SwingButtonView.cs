/*
 * Gives a UIButton a frame and content that tilt toward the side the pointer is on while pressed.
 * OnInput compares the pointer's screen x with the button's projected position. When the side
 * changes it flips ptrOnLeft and reruns UpdateState, so the pressed view mirrors at once. Outside
 * play mode, CreateView builds a SlicedSprite frame. DefaultTune then hides the UIButton's own
 * renderer and sizes the frame to the button, and AutoTune also picks up a SpriteText as content.
 * _width and _height keep the last size pushed through SetSize or FitFrameSizeToButton.
 */
using UnityEngine;


[RequireComponent(typeof(UIButton))]
public class SwingButtonView : ButtonViewBase
{
	public GameObject	content;
	public GameObject	arrows;
	public ExtendableSprite view;

	protected float _width;
	protected float _height;
	
	protected Color	_COLOR_ACTIVE		= Color.white;
	protected Color	_COLOR_DISABLED		= new Color(0.3f, 0.3f, 0.3f, 1.0f);
	
	protected Vector3 _BACK_ROTATION_NORMAL = Vector3.zero;
	protected Vector3 _BACK_ROTATION_FLIPPED = new Vector3(0,180,0);
	
	protected int _STATE_NORMAL =0;
	protected int _STATE_PRESSED = 1;
	
	protected Vector3 _CONTENT_ROTATE_NORMAL = Vector3.zero;
	protected Vector3 _CONTENT_ROTATE_PRESSED = new Vector3(0,-15,0);
	
	
	public bool ptrOnLeft;
	
	void Awake()
	{
		// Starts on the left, so the first pressed view uses the unflipped rotations.
		ptrOnLeft = true;
	}
	
	
	public void Start()
	{
		UpdateState();
	}


	/// <summary>
	/// Init and view.Init run on every enable, before UpdateState refreshes the view.
	/// </summary>
	void OnEnable()
	{
		Init();
		view.Init();
		UpdateState();
	}


	public virtual void CreateView()
	{
		Init();
		
		// The frame is created and tuned only outside play mode; while playing this method only
		// calls Init.
		if (!Application.isPlaying)
		{
			if (view == null) view = SetView("View");
			DefaultTune();
		}
	}
	
	
	void DisableButtonView()
	{
		button.renderer.enabled = false; //disable renderer of UIButton, we have our own renderer
		if (button.states != null)
			for (int i = 0;  i < button.states.Length; i++)
				button.states[i] = null;
	}
	
	
	protected virtual void DefaultTune()
	{
		gameObject.SetActiveRecursively(true);
		DisableButtonView();
		FitFrameSizeToButton();
		view.SetState(_STATE_NORMAL);
	}
	
	
	public void AutoTune()
	{
		Init();
		
		// Requires a button and at least one child, or nothing is tuned. DefaultTune first copies
		// the button size into _width and _height, so FitButtonSizeToFrame writes that same size
		// back.
		if (button != null && transform.GetChildCount() > 0)
		{
			DefaultTune();
			FitButtonSizeToFrame();
			
			SpriteText text = transform.GetComponentInChildren<SpriteText>();
			// Falls back to a SpriteText under the parent when none is found under this object.
			if (text == null && transform.parent != null) text = transform.parent.GetComponentInChildren<SpriteText>();
			
			if (text != null) content = text.gameObject;
		}
	}
	
	
	protected SlicedSprite SetView(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		SlicedSprite result = (SlicedSprite)go.AddComponent<SlicedSprite>();
		result.stretching = ExtendableSprite.STRETCHING_ORIENTATION.HORIZONTAL;
		result.renderer.sharedMaterial = button.renderer.sharedMaterial;
		result.bleedCompensationX = 2.0f;
		go.layer = button.gameObject.layer;
		result.Init();
		
		return result;
	}
	
	
	public virtual void SetSize( float width, float height)
	{
		_width = width;
		_height = height;
		button.SetSize( _width, _height);
		if (view != null) view.SetSize( _width, _height);
	}
	
	
	public void FitFrameSizeToButton()
	{
		_width = button.width;
		_height = button.height;

		if (view != null)
		{
			view.SetSize(_width, _height);
		}
	}
	
	
	public void FitButtonSizeToFrame()
	{
		if (view != null)
		{
			// Uses the cached size, not the frame's own width and height, so it only reflects
			// sizes set through SetSize or FitFrameSizeToButton.
			button.SetSize(_width, _height);
		}
	}
	
	
	protected override void OnPressedView()
	{
		if (view != null)
		{
			view.SetState(_STATE_PRESSED);
			// With the pointer on the left the frame stays unrotated and the content tilts -15
			// degrees around Y. On the right the frame turns 180 degrees and the content tilts
			// +15. The arrows copy the content's angles.
			view.transform.eulerAngles = ptrOnLeft ? _BACK_ROTATION_NORMAL : _BACK_ROTATION_FLIPPED;
			view.Color = _COLOR_ACTIVE;
			content.transform.eulerAngles = ptrOnLeft ? _CONTENT_ROTATE_PRESSED : -_CONTENT_ROTATE_PRESSED;
			arrows.transform.eulerAngles = content.transform.eulerAngles;
		}
	}
	
	
	protected override void OnEnabledView()
	{
		if (view != null)
		{
			view.SetState(_STATE_NORMAL);
			view.transform.eulerAngles = _BACK_ROTATION_NORMAL;
			view.Color = _COLOR_ACTIVE;
			content.transform.eulerAngles = _CONTENT_ROTATE_NORMAL;
			arrows.transform.eulerAngles = content.transform.eulerAngles;
		}
	}
	
	
	protected override void OnDisabledView()
	{
		if (view != null)
		{
			view.SetState(_STATE_NORMAL);
			view.transform.eulerAngles = _BACK_ROTATION_NORMAL;
			view.Color = _COLOR_DISABLED;
			content.transform.eulerAngles = _CONTENT_ROTATE_NORMAL;
			arrows.transform.eulerAngles = content.transform.eulerAngles;
		}
	}


	protected void Update ()
	{
		
	}

	
	protected override void OnInput(ref POINTER_INFO inf)
	{
		Vector3 buttonOnScreen = button.renderCamera.WorldToScreenPoint(button.transform.position);
		// The side test is in screen pixels: a pointer at x 100 with the button centre at 240
		// counts as left. ptrOnLeft flips only when the test disagrees with it, so UpdateState
		// runs once per crossing rather than on every event.
		if (ptrOnLeft != (inf.devicePos.x < buttonOnScreen.x))
		{
			ptrOnLeft = !ptrOnLeft;
			UpdateState();
		}
		
		// The base handler runs after the side has been updated.
		base.OnInput(ref inf);
	}
}
