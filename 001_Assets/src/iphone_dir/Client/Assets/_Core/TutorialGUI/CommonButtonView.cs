/*
 * Draws a button's background as two composite frames, one for the normal state and one for the
 * pressed state, and moves an optional content object down while the button is pressed. In the
 * editor, CreateView builds any missing frame as a child object that shares the button's material
 * and layer, hides the button's own graphic and sizes the frames to the button. AutoTune also sets
 * the height from the normal frame's texture and picks a SpriteText as content. OnPressedView,
 * OnEnabledView and OnDisabledView swap which frame shows, tint it and place the content relative
 * to the position saved in Awake.
 */
using UnityEngine;
//----------------------------------------------------------------------------------------
public class CommonButtonView : ButtonViewBase
{
	#region inspector properties
	
	public GameObject content = null;
	public CompositeFrame viewNormal = null;
	public CompositeFrame viewPressed = null;
		
	protected float _width = 0.0f;
	protected float _height = 0.0f;
	
	/// <summary>
	/// Added to the saved rest position while pressed, so the content drops 0.6 local units, e.g.
	/// from (0, 2, 0) to (0, 1.4, 0).
	/// </summary>
	protected Vector3 _CONTENT_OFFSET_PRESSED = new Vector3(0.0f, -0.6f, 0.0f);

	protected Vector3 _contentPos = new Vector3();

	protected Color _COLOR_ACTIVE = Color.white;
	protected Color _COLOR_DISABLED = new Color( 0.3f, 0.3f, 0.3f, 1.0f );

	#endregion	

	private void Awake()
	{
		if(content != null)
		{
			_contentPos = content.transform.localPosition;
		}
	}
		
	public void Start()
	{
		UpdateState();
	}
	
	private void OnEnable()
	{		
		Init();
		// Copies the control's enabled flag before UpdateState, so the view matches the control
		// after the object is re-enabled.
		if(button != null) _enable = button.controlIsEnabled;
		UpdateState();

	}	
	
	public virtual void CreateView()
	{
		Init();
		
		// Frames are created only outside play mode, so at runtime a missing frame stays null and
		// each view method skips it.
		if(!Application.isPlaying)
		{
			if(viewNormal == null) viewNormal = SetView("BGNormal");
			if(viewPressed == null) viewPressed = SetView("BGPressed");
			DefaultTune();
		}
	}
	
	private void DisableButtonView()
	{
        // Hides the button's own renderer and clears its state entries so that only the composite
        // frames draw the background.
        button.renderer.enabled = false;
        if (button.states != null)
        {
            int id = 0;
            while (id < button.states.Length)
            {
                button.states[id] = null;
                id++;
            }
        }
	}
	
	protected virtual void DefaultTune()
	{
		gameObject.SetActiveRecursively(true);
		
        DisableButtonView();
				
		FitFrameSizeToButton();
						
		viewNormal.Show(true);
		viewPressed.Show(false);
	}
	
	public void AutoTune()
	{
		Init();
		
		if(button != null && transform.GetChildCount() > 0)
		{
			DefaultTune();
			// Runs after DefaultTune has sized the frames to the button, then replaces the height
			// with the frame's natural height.
			FitButtonHeightToFrame();
			
			// Looks for the label under this object first, then under the parent.
			SpriteText text = transform.GetComponentInChildren<SpriteText>();
			if(text == null && transform.parent != null)
				text = transform.parent.GetComponentInChildren<SpriteText>();
			if(text != null)
				content = text.gameObject;
		}
	}
	
	//----------------------------------------------------------------------
	protected CompositeFrame SetView(string name)
	{		
		GameObject viewGO = new GameObject(name);
		viewGO.transform.parent = transform;
		viewGO.transform.localPosition = Vector3.zero;

		CompositeFrame viewState = viewGO.AddComponent<CompositeFrame>();
		viewState.layout = CompositeFrame.LAYOUT.AUTO_FLIP;
		viewState.orientation = CompositeFrame.ORIENTATION.HORIZONTAL;
		viewState.material = button.renderer.sharedMaterial;
		viewState.SetBleedCompensation( new Vector2( 1f, 1f ) ); //width, height
		viewGO.layer = button.gameObject.layer;

		viewState.Init();
		
		return viewState;
	}
	//----------------------------------------------------------------------
	public virtual void SetSize( float width, float height )
	{
		_width = width;
		_height = height;
		
		// Resizes the button first and then each frame, so all three share one size.
		button.SetSize( _width, _height );

        if (viewNormal != null)
            viewNormal.SetSize( _width, _height );

        if (viewPressed != null)
            viewPressed.SetSize(_width, _height);
	}
	//----------------------------------------------------------------------
	public virtual void FitFrameSizeToButton()
	{
		_width = button.width;
		_height = button.height;

		if(viewNormal != null)
			viewNormal.SetSize( _width, _height );

        if (viewPressed != null)
			viewPressed.SetSize( _width, _height );
	}
	
	//----------------------------------------------------------------------
	public void FitButtonHeightToFrame()
	{
		if(viewNormal != null)
		{
			// Texture height times uiScale gives the frame's natural height, e.g. 40 at scale 0.5
			// gives 20, while the width stays the button's.
			float height = viewNormal.center.textureHeight*viewNormal.uiScale;
			SetSize(button.width, height);
		}
	}
	
	//----------------------------------------------------------------------
	protected override void OnPressedView()
	{
        if (viewPressed != null)
        {
            viewPressed.Show(true);
            viewPressed.SetColor(_COLOR_ACTIVE);
        }
		if(viewNormal != null) 
			viewNormal.Show(false);

        if (content != null)
        {
            content.transform.localPosition = _contentPos + _CONTENT_OFFSET_PRESSED;
        }
	}

    //----------------------------------------------------------------------
	protected override void OnEnabledView()
	{
        if (viewPressed != null) viewPressed.Show(false);

		if(viewNormal != null) 
		{
			viewNormal.Show( true );
			viewNormal.SetColor( _COLOR_ACTIVE );
		}

        if (content != null)
        {
            content.transform.localPosition = _contentPos;
        }
	}

    //----------------------------------------------------------------------
	protected override void OnDisabledView()
	{
        if (viewPressed != null) viewPressed.Show(false);

		if(viewNormal != null) 
		{
			viewNormal.Show( true );
			// The disabled state keeps the normal frame visible and tints it dark grey instead of
			// hiding it.
			viewNormal.SetColor( _COLOR_DISABLED );
		}

        if (content != null)
        {
            content.transform.localPosition = _contentPos;
        }
	}

    //----------------------------------------------------------------------
    protected void Update()
    {
        
    }
}
//----------------------------------------------------------------------------------------
