/*
 * Drives one combatant's card in the combat bar. SetData stores the world anchor and the card
 * data, and mirrors the layout by side. SpawnInGUI parents the card and builds its floating 3D
 * widget. Most setters store a field and then call UpdateData, which repaints colors, the health
 * bars, the texts and the positions from the stored state. Mirroring compares sideId with
 * CombatSpawner.ourSide, so sideId must be set before SetData. Two coroutines animate death and
 * state changes, and StopDieAnimation ends the death animation early through a shared flag.
 */
using UnityEngine;
using System.Collections;

public class GangsterGUI : MonoBehaviour
{
    public GameObject gui3DPrefab;
    public PackedSprite imageBG;
    public SimpleSprite imageIcon;
	public SlicedSprite imageSelection;
	public SlicedSprite imageCardStatus;
	public SlicedSprite imageCounter;
    public SpriteText textCounters;
    public SpriteText textHealth;
    public SpriteText textDamage;
    public SlicedSprite imageDamageBack;
    public SpriteText textPotentialDamage;
    public GameObject pvtStatus;
    public int sideId;
    public Gangster3DGUI gui3D;
    public SlicedProgressBar healthBar;
	public GangsterButtonView selectButton;
	public GameObject pvtInfo;
	public Transform pvtCard;
	public Shader shaderTint;
	
	public enum GUIState
	{
		ATTACK,
		COVER,
		SUPPORT,
		IDLE,
	}
	
	#region consts
	private Color COLOR_ALIVE = Color.white;
	/// <summary>
	/// Used as a multiplier: disabled cards are drawn at 30% of their normal RGB.
	/// </summary>
	private Color COLOR_DISABLED = new Color(0.3f, 0.3f, 0.3f, 1f);
	
	private Color COLOR_BAR_HP = new Color(73.0f/255.0f, 177.0f/255.0f, 137.0f/255.0f, 1f);
	/// <summary>
	/// Back health bar color; the front bar uses COLOR_BAR_HP, so any gap between the two bars
	/// shows in this color.
	/// </summary>
	private Color COLOR_BAR_HP_BEFORE = new Color(0.7372549f, 0.2941177f, 0.3372549f, 1f);
	private float CARD_DEAD_WAIT_DUR = 1f;
	private float CARD_DEAD_ANIM_DUR = 1f;
	private float CARD_CHANGE_STATE_ANIM_DUR = 0.25f;
	
	private Rect RECT_PORTRAIT = new Rect(0.02f, 0.225f, 0.96f, 0.755f);
	
	private Color COLOR_COUNTER = Color.white;
	private Color COLOR_COUNTER_ZERO = new Color(1f, 0.6f, 0.05f, 1f);
	/// <summary>
	/// Offset and scale applied by UpdateData while the card is selected.
	/// </summary>
	private Vector3 POS_SELECTED = new Vector3(5f, 0f, -20f);
	private Vector3 SCALE_SELECTED = new Vector3(1.1f, 1.1f, 1.1f);
	/// <summary>
	/// Horizontal shift of the counter from its anchor: -9 on our side, +9 on the other.
	/// </summary>
	private float COUNTER_OFFSET = 9f;
	#endregion
	
	#region private vars
	private Transform _stomachTransform;
	private Transform _imageCounterTransform;
	
	private CombatBar _bar;
	
	private Color _cardColor;
	
	private bool _selected;
	private bool _enabled;
	private bool _visible;
	/// <summary>
	/// Shared by PlayDieAnimation's loop and StopDieAnimation, which sets it to end the loop early.
	/// </summary>
	private bool _dieAnimationStopped;
	
	private float _health;
	private float _healthMax;
	private float _potentialDamage;
	private float _damage;
	
	private GUIState _guiState;
	#endregion
	
	void Awake()
	{
		// The tint shader lets SetEnableAbilityReadyAnimation write "_Color" on this material.
		imageSelection.renderer.material.shader = shaderTint;
		_imageCounterTransform = imageCounter.transform;
	}
	
	public void SetData(Transform stomachTransform, CardGangster gangsterCard, Gangster gangster)
	{
		_stomachTransform = stomachTransform;
		
		// A live gangster's normalDamage takes priority over the card's damage value.
		_damage = gangster ? gangster.normalDamage : gangsterCard.damage;
		
		SetIcon(gangsterCard != null ? gangsterCard.data.id : gangster.Name);
		
		// Shows "!" when there is no card or the counter is zero or below, the same as
		// SetCounter's zero branch.
		textCounters.Text = (gangsterCard != null && gangsterCard.data.counter > 0) ? gangsterCard.data.counter.ToString() :
			"!";
		
		_selected = false;
		_enabled = true;
		_guiState = GUIState.IDLE;
		
		// SIDE ORIENTED GUI
		imageIcon.width = GetValueBySide(imageIcon.width);
		textPotentialDamage.Text = string.Empty;
		// The negated sign puts health opposite damage: for x = -12, health goes to -12 on our
		// side and +12 on the other, while damage goes to +12 and -12.
		textHealth.transform.localPosition = Utils.SetVectorX(textHealth.transform.localPosition,
			-GetValueBySide(textHealth.transform.localPosition.x));
		textHealth.anchor = sideId == CombatSpawner.ourSide ? SpriteText.Anchor_Pos.Middle_Left :
			SpriteText.Anchor_Pos.Middle_Right;
		// The other side's health bar is rotated 180 degrees about Y to mirror it.
		healthBar.transform.localEulerAngles = new Vector3(0f, GetValueBySide(0f, 180f), 0f);
		
		textDamage.transform.localPosition = Utils.SetVectorX(textDamage.transform.localPosition, 
			GetValueBySide(textDamage.transform.localPosition.x));
		textDamage.anchor = sideId == CombatSpawner.ourSide ? SpriteText.Anchor_Pos.Middle_Right :
			SpriteText.Anchor_Pos.Middle_Left;
		
		imageDamageBack.transform.localPosition = Utils.SetVectorX(imageDamageBack.transform.localPosition, 
			GetValueBySide(imageDamageBack.transform.localPosition.x));
		imageDamageBack.transform.localEulerAngles = Utils.SetVectorY(imageDamageBack.transform.localEulerAngles,
			GetValueBySide(0f, 180f));
				
		imageCardStatus.transform.parent.localPosition = Utils.SetVectorX(imageCardStatus.transform.parent.localPosition,
			-GetValueBySide(imageCardStatus.transform.parent.localPosition.x));
		pvtStatus.transform.localPosition = new Vector3(GetValueBySide(pvtStatus.transform.localPosition.x), 0f, 0f);
		
		textPotentialDamage.transform.localPosition = Utils.SetVectorX(textPotentialDamage.transform.localPosition,
			-GetValueBySide(textPotentialDamage.transform.localPosition.x));
		textPotentialDamage.anchor = sideId == CombatSpawner.ourSide ? SpriteText.Anchor_Pos.Lower_Left :
			SpriteText.Anchor_Pos.Lower_Right;
		
		// Repaints with whatever health was last stored; it is 0 until SetHealth runs.
		UpdateData();
	}
	
	public void SpawnInGUI(Transform guiTransform, CombatBar bar)
	{
		_bar = bar;
		transform.parent = bar.transform;
		Create3DGui(bar.pvtFlyingTexts);
		transform.parent = guiTransform;
		// A spawned card starts hidden; Hide(false) shows it and repaints it.
		Hide(true);
	}
	
	public void UpdateData()
	{
		// The status image appears only for a non-IDLE state whose parent is active. SetState gets
		// the enum ordinal: ATTACK 0, COVER 1, SUPPORT 2.
		if(_guiState == GUIState.IDLE || !imageCardStatus.transform.parent.gameObject.active)
		{
			imageCardStatus.gameObject.SetActiveRecursively(false);
		}
		else
		{
			imageCardStatus.gameObject.SetActiveRecursively(true);
			
			imageCardStatus.SetState((int)_guiState);
		}

		transform.localPosition = _selected ? POS_SELECTED : Vector3.zero;
		transform.localScale = _selected ? SCALE_SELECTED : Vector3.one;
		
		imageBG.SetColor(_cardColor * (_enabled ? COLOR_ALIVE : COLOR_DISABLED));
		imageIcon.SetColor(_enabled ? COLOR_ALIVE : COLOR_DISABLED);
		
		// Bar 0 tracks current health and bar 1 tracks health minus potential damage. For example,
		// with health 50, max 100 and potential 20, bar 0 is set to 50/100 and bar 1 to 30/100.
		healthBar.bars[0].color = _enabled
			? COLOR_BAR_HP_BEFORE : COLOR_BAR_HP_BEFORE * COLOR_DISABLED;
		healthBar.bars[1].color = _enabled
			? COLOR_BAR_HP : COLOR_BAR_HP * COLOR_DISABLED;
		healthBar.UpdatedColor();
		healthBar.SetBarProgress(0, _health, _healthMax);
		healthBar.SetBarProgress(1, _health - _potentialDamage, _healthMax);
		
		textHealth.Text = string.Format("{0}{1}", 'ѧ', Mathf.RoundToInt(_health));
		textDamage.Text = string.Format("{0}{1}", 'ѣ', Mathf.RoundToInt(_damage));
		// The damage backing is 3 units wider than its text.
		imageDamageBack.SetWidth(textDamage.TotalWidth + 3f);

		CalcGuiPosition();
	}
	
	public void SetHealth(float health, float healthMax)
	{
		_health = health;
		_healthMax = healthMax;
		UpdateData();
	}
	
	private float GetValueBySide(float value)
	{
		return sideId == CombatSpawner.ourSide ? Mathf.Abs(value) : -Mathf.Abs(value);
	}
	
	private float GetValueBySide(float value1, float value2)
	{
		return sideId == CombatSpawner.ourSide ? value1 : value2;
	}
	
	private void Create3DGui(Transform parent)
	{
		// Spawned at the parent's position and named by replacing "Button" in this object's name
		// with "FlyingText".
		gui3D = (Instantiate(gui3DPrefab, parent.transform.position, Quaternion.identity)
			as GameObject).GetComponent<Gangster3DGUI>();
		gui3D.transform.parent = parent;
		gui3D.name = name.Replace("Button", "FlyingText");
	}
	
	public void Hide(bool hide)
	{
		_visible = !hide;
		// The whole hierarchy is activated first, then only the listed parts are toggled. Children
		// not listed here, such as the counter, stay active.
		gameObject.SetActiveRecursively(true);
		
		imageBG.gameObject.SetActiveRecursively(!hide);
		imageIcon.gameObject.SetActiveRecursively(!hide);
		pvtInfo.SetActiveRecursively(!hide);
		
		pvtStatus.SetActiveRecursively(!hide);
		imageSelection.gameObject.SetActiveRecursively(!hide);
		selectButton.gameObject.SetActiveRecursively(!hide);
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
		
		// Hiding stops the selection animation; showing repaints from the stored state.
		if(hide)
			SetEnableAbilityReadyAnimation(false);
		else
			UpdateData();
	}
	
	public void SetEnable(bool enable)
	{
		_enabled = enable;
		UpdateData();
	}
	
	private Vector3 WorldToScreenPoint(Vector3 position)
	{
		// Screen x is clamped, the origin is moved to the screen center (with integer halves), and
		// the result is scaled to UI units. For example, on a 1024x768 screen with a UI height of
		// 384, the point (1200, 500) becomes (1024, 500), then (512, 116), then (256, 58).
		position = Camera.main.WorldToScreenPoint(position);
		position.x = Mathf.Clamp(position.x, 0f, Screen.width);
		position -= new Vector3(Screen.width/2, Screen.height/2, 0f);
		
		position *= Utils.GetUICameraHeight()/Screen.height;
		position.z = 0f;
		return position;
	}
	
	public void CalcGuiPosition()
	{
		// Before SetData there is no anchor, so positions are left as they are.
		if(_stomachTransform == null)
			return;
		
		gui3D.transform.localPosition = 
			WorldToScreenPoint(_stomachTransform.position);
		
		// The counter sits 2 world units above the anchor, at z 30, shifted 2 up and sideways by
		// COUNTER_OFFSET.
		_imageCounterTransform.position = 
			WorldToScreenPoint(_stomachTransform.position + Vector3.up * 2f);
		
		Vector3 position = _imageCounterTransform.localPosition;
		position.z = 30f;
		
		position += new Vector3(sideId == CombatSpawner.ourSide ? -COUNTER_OFFSET :
			COUNTER_OFFSET, 2f, 0f);
		
		_imageCounterTransform.localPosition = position;
	}
	
	public void OnSelect()
	{
		SetSelection(true);
		// The shared bar forwards OnDeselect to the other cards, keeping a single selection.
		_bar.MessageToOtherGuis("OnDeselect", this);
	}
	
	public void OnDeselect()
	{
		SetSelection(false);
	}
	
	private void SetSelection(bool selected)
	{
		_selected = selected;
		// A hidden card only records the flag; the repaint in Hide(false) applies it later.
		if(_visible)
		{
			UpdateData();
		}
	}
	
	private void SetIcon(string gangsterId)
	{
		DataGangster dataGangster = (DataGangster)GameManager.instance.database[gangsterId];
		
		_cardColor = dataGangster.color.cardColor;
		
		// Unity's bool test skips missing components.
		if(imageBG)
			imageBG.SetColor(_cardColor);
		
		if(imageIcon)
			Utils.SetTextureToSprite(imageIcon, dataGangster.LoadIcon(), RECT_PORTRAIT);
	}
	
	public void SetGUIState(GUIState state)
	{
		_guiState = state;
		// The repaint runs first so the status image is active and in its new state before it
		// flies in. IDLE starts no animation.
		UpdateData();
		
		switch(_guiState)
		{
		case GUIState.ATTACK:
			StartChangeStateAnimation("ButtonAttack");
			break;
		case GUIState.COVER:
			StartChangeStateAnimation("ButtonCover");
			break;
		case GUIState.SUPPORT:
			StartChangeStateAnimation("ButtonSupport");
			break;
		}
	}
	
	public void StartDieAnimation(string droppedId)
	{
		StartCoroutine(PlayDieAnimation(droppedId));
	}
	
	public void StopDieAnimation()
	{
		_dieAnimationStopped = true;

		transform.localScale = Vector3.one;
		Hide(true);
	}
	
	private IEnumerator PlayDieAnimation(string droppedId)
	{
		// A drop counts only when the id is non-empty and Money.SuccessMatch is false for it. In
		// that case the card shows the dropped item's data instead.
		bool dropped = droppedId != string.Empty && !Money.SuccessMatch(droppedId);
		
		_dieAnimationStopped = false;
		
		if(dropped)
		{
			SetIcon(droppedId);
			pvtInfo.SetActiveRecursively(false);
		}
		
		// Restores full brightness even if the card was disabled.
		imageBG.SetColor(_cardColor);
		imageIcon.SetColor(Color.white);
		
		pvtStatus.SetActiveRecursively(false);
		
		yield return new WaitForSeconds(CARD_DEAD_WAIT_DUR);
		
		Vector3 position1 = transform.position;
		// Depth is set once: -20 for a drop, -10 otherwise. Only x and y change afterward.
		position1.z += dropped ? -20 : -10;
		
		Vector3 position2 = transform.position;
		// Without a drop, the card slides 100 units outward: left on our side, right on the other.
		position2.x += (sideId == CombatSpawner.ourSide ? -100 : 100);
		
		if(dropped)
		{
			position2 = GameObject.Find("TopPanel/Loot/GangstersText").transform.position;
		}
		
		Vector3 position = position1;
		Vector3 delta = position2 - position1;
		float time = 0f;
		
		while(time <= CARD_DEAD_ANIM_DUR && !_dieAnimationStopped)
		{
			position.x = EZAnimation.quinticIn(time, position1.x, delta.x, CARD_DEAD_ANIM_DUR);
			position.y = EZAnimation.quinticIn(time, position1.y, delta.y, CARD_DEAD_ANIM_DUR);
			// quinticIn(t, start, change, duration), so the scale eases from 1 to 0.3 over one
			// second.
			float scale = EZAnimation.quinticIn(time, 1f, -0.7f, CARD_DEAD_ANIM_DUR);
			
			transform.localScale = Vector3.one * scale;
			transform.position = position;
			
			time += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		
		// A natural finish hides the card; an early stop has already hidden it.
		if(!_dieAnimationStopped)
		{
			StopDieAnimation();
		}
		
		yield return null;
	}
	
	public void SetEnableAbilityReadyAnimation(bool enabled)
	{
		if(enabled)
		{
			imageSelection.animation.Play();
		}
		else
		{
			imageSelection.animation.Stop();
			// Stopping also resets the tint to black.
			imageSelection.renderer.material.SetColor("_Color", Color.black);
		}
	}
	
	public void SetCounter(int value)
	{
		// Updates are ignored while hidden, so the text keeps its last value.
		if(!_visible)
			return;
		
		if(value > 0)
		{
			textCounters.Text = value.ToString();
			// A positive count shows the number, stops the pulse and resets the scale.
			imageCounter.animation.Stop();
			_imageCounterTransform.localScale = Vector3.one;
			textCounters.SetColor(COLOR_COUNTER);
		}
		else
		{
			textCounters.Text = "!";
			// Stop then Play restarts the pulse from its beginning for zero or negative values.
			imageCounter.animation.Stop();
			imageCounter.animation.Play();
			textCounters.SetColor(COLOR_COUNTER_ZERO);
		}
	}	
	
	public void SetTargetingDamage(int damage, int colorCoef)
	{
		textPotentialDamage.Text = string.Empty;
		// The suffix and color follow colorCoef: 100 gives a blank suffix and white, below 100
		// (for example 80) gives red, and above 100 gives green.
		textPotentialDamage.Text += string.Format("{0}{1}{2}", 'ѣ',
			damage, colorCoef == 100 ? ' ' : colorCoef < 100 ? 'Ѵ' :
			'ѳ');
		textPotentialDamage.SetColor(colorCoef == 100 ? Color.white : colorCoef < 100 ? Color.red :
			Color.green);
	}
	
	public void SetTotalDamage(int totalDamage)
	{
		// The total becomes the potential damage, which shortens the front bar. A total of 0
		// leaves the text empty.
		_potentialDamage = totalDamage;
		UpdateData();
		
		textPotentialDamage.Text = string.Empty;
		if(totalDamage > 0)
		{
			textPotentialDamage.Text += string.Format("{0}{1}", 'ѣ', totalDamage);
		}
		textPotentialDamage.SetColor(Color.white);	
	}
	
	public void StartChangeStateAnimation(string controlName)
	{
		StartCoroutine(PlayChangeStateAnimation(controlName));
	}
	private IEnumerator PlayChangeStateAnimation(string controlName)
	{
		// The icon flies from the named control to its slot; nothing happens if the control is
		// absent.
		GameObject button = GameObject.Find(controlName);
		if(button != null)
		{
			Vector3 position1 = GameObject.Find(controlName).transform.position;
			Transform tr2 = imageCardStatus.transform.parent;
			
			float time = 0f;
			
			while(time <= CARD_CHANGE_STATE_ANIM_DUR)
			{
				// The target is re-read each frame so that a moving slot is still tracked. The
				// scale eases from 2 to 1.
				Vector3 delta = tr2.position - position1;
				Vector3 position = tr2.position;
				position.x = EZAnimation.sinusIn(time, position1.x, delta.x, CARD_CHANGE_STATE_ANIM_DUR);
				position.y = EZAnimation.sinusIn(time, position1.y, delta.y, CARD_CHANGE_STATE_ANIM_DUR);
				imageCardStatus.transform.position = position;
				
				float scale = EZAnimation.quinticIn(time, 2f, -1f, CARD_CHANGE_STATE_ANIM_DUR);
				imageCardStatus.transform.localScale = new Vector3(scale, scale, scale);
				
				time += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			
			// Snaps to the exact final position and scale, since the loop stops on time rather
			// than on arrival.
			imageCardStatus.transform.position = tr2.position;
			imageCardStatus.transform.localScale = Vector3.one;
		}
		
		yield return null;
	}
}
