/*
 * Button view styled by a sliced-sprite frame state, an optional icon and two text labels, with a
 * "current" mode that darkens the icon and switches frame states. Awake caches the label from the
 * content object, runs Init and the frame's Init, then draws the initial state. Start then loads
 * the named icon from the Icons resources folder. Icon textures go through the game's texture
 * storage via the cached _tex reference, which ReleaseData unloads. Frame states used are 0 and 1
 * for normal and pressed, and 2 and 3 for the same while current.
 */
using UnityEngine;
//----------------------------------------------------------------------------------------
public class CombatButtonView : ButtonViewBase
{
	#region inspector properties
	
	private const int NUM_LINE_VERTS = 25;

    /// <summary>
    /// Taken from content in Awake; the view hooks write its colour without a null check, so
    /// content must carry a SpriteText.
    /// </summary>
    private SpriteText _textLabel;

    public GameObject content = null;
    public SimpleSprite imageIcon = null;
	public SlicedSprite view = null;
    public string imageName = null;
	public SpriteText textValue = null;

    private Texture2D _tex = null;

    private bool _isCurrent = false;

    protected Color COLOR_ACTIVE = Color.white;
    /// <summary>
    /// Icon tint while current; the frame itself keeps COLOR_ACTIVE.
    /// </summary>
    protected Color COLOR_CURRENT = new Color(0.2f,0.2f,0.2f,1.0f);

    protected Color COLOR_TEXT_ACTIVE = Color.white;
    protected Color COLOR_TEXT_CURRENT = Color.white;

	/// <summary>
	/// Disabled colours are the normal ones times this factor, so white (1,1,1,1) becomes
	/// (0.5,0.5,0.5,0.5) and alpha halves as well.
	/// </summary>
	protected float DISABLED_COEF = 0.5f;

	#endregion
	//----------------------------------------------------------------------
    void Awake()
    {
        if (content != null)
        {
            _textLabel = content.GetComponent<SpriteText>();
            _isCurrent = false;
        }
        // Init runs before UpdateState so the first drawn view sees the enabled, visible flags.
        Init();
		
		if( view != null ) view.Init();

        UpdateState();
    }

	//----------------------------------------------------------------------
    private void Start()
    {
        if(!string.IsNullOrEmpty(imageName))
        {
            SetIcon(imageName);
        }
    }
	
	//----------------------------------------------------------------------
	protected override void OnPressedView()
	{
        if(imageIcon != null)
            imageIcon.SetColor(_isCurrent ? COLOR_CURRENT : COLOR_ACTIVE);

		// Pressed uses frame state 1, or 3 while current.
		view.SetState(_isCurrent ? 3 : 1);
        view.Color = COLOR_ACTIVE;
        _textLabel.Color = _isCurrent ? COLOR_TEXT_CURRENT : COLOR_TEXT_ACTIVE;
        
        if(textValue != null) textValue.Color = _isCurrent ? COLOR_TEXT_CURRENT : COLOR_TEXT_ACTIVE;

	}
	
	//----------------------------------------------------------------------
	protected override void OnEnabledView()
	{
        if (imageIcon != null)
            imageIcon.SetColor(_isCurrent ? COLOR_CURRENT : COLOR_ACTIVE);

        view.SetState(_isCurrent ? 2 : 0);
        view.Color = COLOR_ACTIVE;
        _textLabel.Color = _isCurrent ? COLOR_TEXT_CURRENT : COLOR_TEXT_ACTIVE;
        
        if (textValue != null) textValue.Color = _isCurrent ? COLOR_TEXT_CURRENT : COLOR_TEXT_ACTIVE;

	}

	//----------------------------------------------------------------------
	protected override void OnDisabledView()
    {
        if (imageIcon != null)
            imageIcon.SetColor((_isCurrent ? COLOR_CURRENT : COLOR_ACTIVE) * DISABLED_COEF);

        // Disabled reuses the enabled frame states and only dims the colours.
        view.SetState(_isCurrent ? 2 : 0);
        view.Color = COLOR_ACTIVE * DISABLED_COEF;
        _textLabel.Color = (_isCurrent ? COLOR_TEXT_CURRENT : COLOR_TEXT_ACTIVE) * DISABLED_COEF;

		if(textValue != null) 
			textValue.Color = (_isCurrent ? COLOR_TEXT_CURRENT : COLOR_TEXT_ACTIVE) * DISABLED_COEF;
    }

	#region interface
	public void SetText( string text )
	{
        if (_textLabel != null)
        {
            _textLabel.Text = text;
        }
	}

	public void SetValue( string value )
	{
		if( textValue != null ) textValue.Text = value;
	}

    /// <summary>
    /// The name is appended to "Icons/"; imageIcon must be set, and its renderer is switched on
    /// before loading.
    /// </summary>
    public void SetIcon(string iconName)
    {
        imageIcon.renderer.enabled = true;
        GameManager.instance.textureStorage.LoadTexture(ref _tex, imageIcon, Resources.Load("Icons/" + iconName) as Texture2D);
    }
	
    public void SetAbilityIcon(DataAction data)
	{
		// Null data unloads the current icon texture instead of loading a new one.
		if(data == null)
        {
            ReleaseData();
        } else {
            GameManager.instance.textureStorage.LoadTexture(ref _tex, imageIcon, data.LoadIcon());
        }
	}

    public void ReleaseData()
	{
        GameManager.instance.textureStorage.UnloadTexture(ref _tex);
	}

    public void SetCurrent(bool isCurrent)
    {
        _isCurrent = isCurrent;
        // Redraws at once so the new colours and frame state show immediately.
        UpdateState();
    }
	#endregion
}
//----------------------------------------------------------------------------------------
