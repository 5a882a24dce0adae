/*
 * Drives the look of a UIButton through a SlicedSprite frame and an optional content object,
 * answering the pressed, enabled and disabled callbacks of ButtonViewBase. Awake records the
 * content's rest position, the label color and the frame's starting size before calling Init and
 * UpdateState. Every later state change restores or scales these recorded values. CreateView
 * builds a frame in place of the button's own renderer and states. SetContentText widens button
 * and frame to fit new text, but never below the recorded width.
 */
using UnityEngine;

[UnityEngine.RequireComponent(typeof(UIButton))]
public class SlicedButtonView : ButtonViewBase
{
	protected const int _STATE_NORMAL = 0;
	protected const int _STATE_PRESSED = 1;
	
	public GameObject	content;
	public SlicedSprite	view;
	
	/// <summary>
	/// Added to the recorded rest position while pressed; e.g. rest (0,2,0) becomes (0,1.4,0).
	/// </summary>
	protected Vector3 _CONTENT_OFFSET_PRESSED = new Vector3(0,-0.6f,0);
	
	protected Color		COLOR_ACTIVE	= Color.white;
	/// <summary>
	/// Multiplies the active frame color and the recorded label color when disabled; white
	/// (1,1,1,1) becomes (0.5,0.5,0.5,0.5), so alpha is halved as well.
	/// </summary>
	protected float		DISABLED_COEF	= 0.5f;
	
	protected float		_initialWidth;
	protected float		_initialHeight;
	protected Vector3	_contentPos;
	protected Color		_contentColor;
	private SpriteText _textLabel;
	void Awake()
	{
		// The baselines are recorded only when content is assigned; otherwise _textLabel stays
		// null and both text setters do nothing.
		if (content != null)
		{
			_contentPos = content.transform.localPosition;
			_textLabel = content.GetComponent<SpriteText>();
			_contentColor = _textLabel == null ? Color.white : _textLabel.Color;
			_initialWidth = view.width;
			_initialHeight = view.height;
		}
		
		Init();
		
		if (view != null)
		{
			view.Init();
		}
		
		// Applies the view for the button's current state at once, using the baselines recorded
		// above.
		UpdateState();
	}
	
	
	/// <summary>
	/// Resizes the button, then the frame to the same size, so the two stay matched.
	/// </summary>
	public virtual void SetSize( float width, float height)
	{
		button.SetSize( width, height);
		if (view != null) view.SetSize( width, height);
	}
	
	
	public void FitFrameSizeToButton()
	{
		if (view != null && button != null)
		{
			view.SetSize(button.width, button.height);
		}
	}
	
	
	public void FitButtonSizeToFrame()
	{
		if (view != null && button != null)
		{
			button.SetSize(view.width, view.height);
		}
	}
	
	
	public virtual void CreateView()
	{
		Init();
		
		// An assigned frame is reused; a child named View is created only when none is set.
		if (view == null) view = SetView("View");
		
		gameObject.SetActiveRecursively(true);
		button.renderer.enabled = false; //disable renderer of UIButton, we have our own renderer
		// Clears every entry of the button's states array; after that the frame takes the button's
		// size and starts in the normal state.
		if (button.states != null)
			for (int i = 0;  i < button.states.Length; i++)
				button.states[i] = null;
		FitFrameSizeToButton();
		view.SetState(_STATE_NORMAL);
	}
	
	
	protected SlicedSprite SetView(string name)
	{
		// The new child sits at this object's origin on the button's layer, shares the button
		// renderer's material and stretches horizontally; Init runs last so it sees these
		// settings.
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
	
	
	protected override void OnPressedView()
	{
		if (view != null)
		{
			view.SetState(_STATE_PRESSED);
			view.Color = COLOR_ACTIVE;
		}
		
		if(_textLabel != null)
		{
			// Pressed and enabled both restore the recorded label color, which undoes the dimming
			// from OnDisabledView.
			_textLabel.Color = _contentColor;
		}
		if (content != null)
		{
			content.transform.localPosition = _contentPos + _CONTENT_OFFSET_PRESSED;
		}
	}
	
	
	protected override void OnEnabledView()
	{
		if (view != null)
		{
			view.SetState(_STATE_NORMAL);
			view.Color = COLOR_ACTIVE;
		}
		if(_textLabel != null)
		{
			_textLabel.Color = _contentColor;
		}
		if (content != null)
		{
			content.transform.localPosition = _contentPos;
		}
	}
	
	
	protected override void OnDisabledView()
	{
		if (view != null)
		{
			view.SetState(_STATE_NORMAL);
			view.Color = COLOR_ACTIVE*DISABLED_COEF;
		}
		if(_textLabel != null)
		{
			_textLabel.Color = _contentColor * DISABLED_COEF;
		}
		if (content != null)
		{
			content.transform.localPosition = _contentPos;
		}
	}
	
	public void SetContentText(string text)
	{
		if(_textLabel != null)
		{
			_textLabel.Text = text;
			// Width is the rendered text width plus 10 units of padding; e.g. text 80 wide gives
			// 90, but with a recorded width of 120 the button stays 120. Height always returns to
			// the recorded height.
			float contentWidth = _textLabel.TotalWidth + 10;
			SetSize(Mathf.Max(contentWidth, _initialWidth), _initialHeight);
		}
	}
	public void SetText(string text)
	{
		if(_textLabel != null)
		{
			_textLabel.Text = text;
		}
	}
}
