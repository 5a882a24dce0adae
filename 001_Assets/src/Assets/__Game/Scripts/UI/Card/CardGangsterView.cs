/*
 * Draws a gangster card in a list: a background tinted by the card color, a portrait loaded
 * through the shared texture storage, name, rarity, a stat line chosen by INFO_TYPE and an
 * optional extra-info strip. The SelectableCard overloads store the selectable before the
 * CardGangster overload runs, so selection, extra info and blend tint come from it; a null card
 * draws an empty slot. UpdateData applies the selection mark, the extra-info strip and the front
 * or back side, and the setters rerun it. Taps call actionSelect and holds call actionHold, which
 * by default opens the big info popup. The rotate and shine animations report back through their
 * callbacks.
 */
using System;
using UnityEngine;

public class CardGangsterView : CardViewBase
{
	private const int IMAGE_INDEX_GANGSTER = 0;
	private const int IMAGE_INDEX_EVO = 1;
	
	public PackedSprite		imageBG;
	public SlicedSprite		imageIconAttribute;
	public SlicedSprite		imageInfoBack;
	public SlicedSprite		imageAddBack;
	public SelButtonView	buttonSelection;
	
	public SimpleSprite		imageIcon;
	public SpriteText		textInfo;
	public SpriteText		textAddInfo;
	public SpriteText		textRarity;
	public SpriteText		textName;
	
	public GameObject		pvtContent;
	public Transform		pvtAdditionalInfo;
	public GameObject		pvtOffStagePart;
	
	public Animation anim;
	public Action<CardGangsterView> actionSelect;
	/* hold -> info popup */
	public Action<CardGangsterView> actionHold;
	public Action actionRefreshFav;

	public System.Action<CardGangster> actionAnimRotateFinished;
	public System.Action<CardGangster> actionAnimShineFinished;
	
	private Texture2D	_texPortrait;
	private TextureStorage	_textureStorage;
	
	private CardGangster _card;
	private SelectableCard _scard;
	private INFO_TYPE	_infoType;
	
	private GameObject	_fx;
	
	/// <summary>
	/// Cards start face up; SetSide and RotateAnimFinished change this.
	/// </summary>
	private bool _frontSide = true;
	private string _strAddInfo = "";
	private Color _colorBackAdd;

	
	public SelectableCard scard
	{
		get	{ return _scard; }
	}
	
	public CardGangster card
	{
		get { return _card; }
	}
	
	
	void Awake()
	{
		_textureStorage = GameManager.instance.textureStorage;
		// Hold defaults to the info popup; owners can replace actionHold after Awake.
		actionHold = OnHoldAction;
		buttonSelection.SetAction(OnSelect);
		buttonSelection.SetActionHold(OnHold);
		
	}
	
	public void SetData(CardGangster card)
	{
		SetData(card, INFO_TYPE.LEVEL);
	}
	
	
	public void SetData(CardGangster card, INFO_TYPE infoType)
	{
		_card = card;
		_infoType = infoType;
		
		// A null card hides the content, darkens the background and shows the empty portrait in
		// white at state 0.
		if (_card == null)
		{
			pvtContent.gameObject.SetActiveRecursively(false);
			imageBG.SetColor(new Color(0.08f, 0.08f, 0.08f));

			imageIcon.gameObject.SetActiveRecursively(true);
			_textureStorage.LoadTexture(ref _texPortrait, imageIcon, DataGangster.LoadEmptyIcon(), DataGangster.RECT_ICON);
			imageIcon.SetColor(Color.white);

			imageBG.SetState(0);
		}
		else
		{
			pvtContent.SetActiveRecursively(true);
			
			textName.Text = Zenmetor.Localization.Strings.GetString(_card.data.name);
			// Evo materials show their localized type name as extra info, and otherwise a
			// SelectableCard's addInfo is used. When called directly with neither, the previous
			// extra info is kept.
			if (_card.data.isEvoMaterial)
			{
				SetAddInfo(Zenmetor.Localization.Strings.GetString(_card.data.dataType.name), Consts.COLOR_INFO_BACK);
			}
			else if (_scard != null)
			{
				SetAddInfo(_scard.addInfo, Consts.COLOR_INFO_BACK);
			}
			// Colored selectables multiply the card color by the blend color and tint the portrait
			// with it.
			if (_scard != null && _scard.colored)
			{
				imageBG.SetColor(_card.data.color.cardColor * scard.blendColor);
					
				imageIcon.SetColor(scard.blendColor);
			}
			else
			{
				imageBG.SetColor(_card.data.color.cardColor);
				imageIcon.SetColor(Color.white);
			}
			
			// Hidden here; UpdateData at the end shows it again for a selected SelectableCard.
			buttonSelection.Show(false);
			_textureStorage.LoadTexture(ref _texPortrait, imageIcon, _card.data.LoadIcon(), DataGangster.RECT_ICON);
			textInfo.Text = GetInfoTypeStr();
			textRarity.Text = _card.data.GetCurRarityStringWithEmpty();
		
			// Background state 1 for evo materials, 0 otherwise.
			imageBG.SetState(_card.data.isEvoMaterial? IMAGE_INDEX_EVO : IMAGE_INDEX_GANGSTER);
		}
		
		UpdateData();
	}

	public void SetInfoLevelStr(int level)
	{
		textInfo.Text = GetInfoLevelStr(level);
	}

	public void SetName(string name)
	{
		textName.Text = name;
		textName.gameObject.SetActiveRecursively(true);
	}


	public void SetAddInfo(string text, Color color)
	{
		_strAddInfo = text;
		_colorBackAdd = color;
		UpdateData();
	}


	public void SetSelectionAndNameVisibility(bool visible)
	{
		buttonSelection.gameObject.SetActiveRecursively(visible);
		// Without a card, name and rarity can be hidden here but are never shown.
		if (_card != null || !visible)
		{
			textName.gameObject.SetActiveRecursively(visible);
			textRarity.gameObject.SetActiveRecursively(visible);
		}
	}

	string GetInfoLevelStr(int level)
	{
		// Below levelMax the number is shown. At or above it the localized max label takes its
		// place, e.g. level 30 of max 30.
		string curLevelStr = level < _card.data.levelMax ? level.ToString() : Zenmetor.Localization.Strings.GetString("IDS_TEXTS_STAT_LVL_MAX");
		return string.Format("{0} {1}", Zenmetor.Localization.Strings.GetString("IDS_TEXTS_STAT_NAME_LVL"), curLevelStr);
	}
	
	public string GetInfoTypeStr()
	{
		string str = string.Empty;
		
		// Evo materials get no stat line whatever the info type; an info type not listed below
		// also yields an empty string.
		if (_card.data.isEvoMaterial)
		{
			str = string.Empty;
		}
		else
		{
			switch (_infoType)
			{
				case INFO_TYPE.LEVEL:
					str = GetInfoLevelStr(_card.level);
					break;
				
				case INFO_TYPE.DAMAGE:
					str = string.Format("{0} {1}", Consts.STR_ICON_DMG, _card.damage);
					break;
					
				case INFO_TYPE.HEALTH:
					str = string.Format("{0} {1}", Consts.STR_ICON_HP, _card.health);
					break;
				
				case INFO_TYPE.COST:
					str = string.Format("{0} {1}", Zenmetor.Localization.Strings.GetString("IDS_TEXTS_STAT_NAME_COST"), _card.data.cost);
					break;
			}
		}
		
		return str;
	}
	
	
	public void SetData(SelectableCard scard)
	{
		SetData(scard, INFO_TYPE.LEVEL);
	}
	
	
	public void SetData(SelectableCard scard, INFO_TYPE infoType)
	{
		_scard = scard;
		_strAddInfo = string.Empty;
		// A card that is not a CardGangster becomes null through the cast and is drawn as the
		// empty slot.
		SetData(scard.card as CardGangster, infoType);
	}
	
	
	public void UpdateData()
	{
		if (_scard != null)
		{
			buttonSelection.Show(_scard.selected);
		}
		else
		{
			buttonSelection.Show(false);
		}
		
		// Empty or null extra info hides both the strip and its text.
		imageAddBack.gameObject.SetActiveRecursively(!string.IsNullOrEmpty(_strAddInfo));
		imageAddBack.Color = _colorBackAdd;
		textAddInfo.gameObject.SetActiveRecursively(!string.IsNullOrEmpty(_strAddInfo));
		textAddInfo.Text = string.IsNullOrEmpty(_strAddInfo) ? string.Empty : _strAddInfo;
		
		// The front side faces forward. The back side turns the whole card 180 degrees around Y
		// and hides the off-stage part and the info back.
		if (_frontSide)
		{
			transform.localEulerAngles = new Vector3(0,0,0);
			ShowOffStagePart(_card != null);
			imageInfoBack.Show(true);
			if (_card != null)
			{
				imageIconAttribute.Show(_card.attribute != CardGangster.ATTRIBUTE.NONE);
				// The sprite state is the attribute value minus one; NONE hides the icon instead.
				if (_card.attribute != CardGangster.ATTRIBUTE.NONE) imageIconAttribute.SetState((int)_card.attribute - 1);
			}
		}
		else
		{
			transform.localEulerAngles = new Vector3(0,180,0);
			ShowOffStagePart(false);
			imageInfoBack.Show(false);
		}
		
		// Evo materials never show the info back, even face up.
		if (_card != null && _card.data.isEvoMaterial)
		{
			imageInfoBack.Show(false);
		}
	}
	
	
	public void ShowOffStagePart(bool show)
	{
		pvtOffStagePart.SetActiveRecursively(show);
	}


	public override void ReleaseData()
	{
		_textureStorage.UnloadTexture(ref _texPortrait);
	}


	public void OnSelect()
	{
		if (actionSelect != null)
		{
			actionSelect(this);
			// The tutorial step is finished only when a select handler exists.
			Tutorial.FinishFunctionIfExist("ShowTip");
		}
	}


	public float GetWidth()
	{
		return buttonSelection.view.width;
	}
	
	
	public float GetHeight()
	{
		return buttonSelection.view.height;
	}
	
	public void SetSide(bool frontSide)
	{
		_frontSide = frontSide;
		UpdateData();
	}
	
	/// <summary>
	/// RotateAnimFinished has no caller in this class; it turns the card face up, then invokes this
	/// callback with the card.
	/// </summary>
	public void PlayAnim(string animName, System.Action<CardGangster> actionAnimFinished)
	{
		actionAnimRotateFinished = actionAnimFinished;
		anim.Play(animName);
	}
	
	public void PlayShineAnim(string animName, Action<CardGangster> actionAnimFinished)
	{
		// Instantiates the effect as a child, plays its AnimEventCatcher animation and routes that
		// catcher's first event to AnimShineFinished.
		_fx = CreatePrefab(animName, transform);
		actionAnimShineFinished = actionAnimFinished;
		
		AnimEventCatcher evCatcher = _fx.GetComponentInChildren<AnimEventCatcher>();
		evCatcher.animation.Play();
		evCatcher.actionEvent1 = AnimShineFinished;
	}
	
	void RotateAnimFinished()
	{
		SetSide(true);
		if (actionAnimRotateFinished != null) actionAnimRotateFinished(_card);
	}
	
	void AnimShineFinished()
	{
		// Stops the effect animation if it is still playing, schedules the effect for destruction
		// 0.1 seconds later, then reports the card.
		if (_fx.GetComponentInChildren<AnimEventCatcher>().animation.isPlaying)
			_fx.GetComponentInChildren<AnimEventCatcher>().animation.Stop();
		GameObject.Destroy(_fx, 0.1f);
		if (actionAnimShineFinished != null) actionAnimShineFinished(_card);
	}

	public void OnHoldAction(CardGangsterView selectedCard)
	{
		if (_card != null)
		{
			PopupGangsterInfoBig infoPopup = WindowManager.instance.ShowWindow<PopupGangsterInfoBig>("PopupGangsterInfoBig");
			infoPopup.actionFav = actionRefreshFav;

			// The popup gets favorite controls only when a refresh callback is set; it shows the
			// card passed in, not necessarily this view's card.
			var addControls = actionRefreshFav != null;

			infoPopup.SetData(selectedCard.card, addControls, addControls);
		}
	}

	void OnHold()
	{
		if (actionHold != null)
		{
			actionHold(this);
		}
	}

	/// <summary>
	/// Lets other code trigger the hold behaviour as if the button had been held.
	/// </summary>
	public void InvokeHold()
	{
		OnHold();
	}
}
