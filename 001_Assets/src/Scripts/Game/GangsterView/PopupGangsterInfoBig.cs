/*
 * Fills a large modal detail popup for one gangster card and lets the player toggle that card's
 * favourite mark. SetData stores the card, creates a big card view under pvtCard, can clear a NEW
 * mark and save, fills the texts, and then picks one of two layouts. Evolution-material cards hide
 * the stats block and move their placers to position 0. Other cards show XP, cost, counter, both
 * skills and the favourite label. Any attribute change made here invokes actionFav, and UpdateData
 * keeps the favourite button label in step with the attribute. ReleaseData unloads the two
 * textures loaded through the shared TextureStorage and releases the card view; OnCloseWindow runs
 * it before invoking actionPopupClosed.
 */
using System;
using UnityEngine;

public class PopupGangsterInfoBig : WindowModal
{
	//----------------------------------------------------------------
	// field
	//----------------------------------------------------------------

	public Action actionPopupClosed;

	public SpriteText textName;
	public SpriteText textRarity;
	public SpriteText textLevel;
	public SpriteText textRarityName;
	public SpriteText textClass;
	public SpriteText textCounter;

	public SpriteText textCost;
	public SpriteText textXP;
	public SpriteText textSkillLevel;
	public SpriteText textSkill;
	public SpriteText textSkillCounter;
	public TextScale textSkillDesc;
	public SpriteText textLeaderSkill;
	public TextScale textLeaderSkillDesc;
	public TextScale textDesc;

	public SlicedProgressBar barXP;
	
	public SlicedButtonView buttonClose;

	public SimpleSprite	imageIcon;
	public SlicedSprite imageIconBack;
	public MultiPlacer pvtCard;
	public SlicedButtonView buttonFav;
	
	public GameObject pvtGangsterInfo;
	public GameObject pvtEvoInfo;

	public SimpleSprite imageClan;

	public MultiPlacer pvtContent;
	public SlicedSprite imageContent;
	public MultiPlacer imageDivider;

	public Action actionFav;

	public GameObject pvtMenuOnly;
	/// <summary>
	/// _textureStorage is fetched from GameManager in Awake. The two Texture2D fields hold what it
	/// loads so that ReleaseData can unload them by reference.
	/// </summary>
	private TextureStorage	_textureStorage;
	private Texture2D		_texAbilityIcon;
	private CardGangster	_card;
	private CardGangsterViewBig _cardUI;
	private Texture2D _texClan;

	//----------------------------------------------------------------
	// MonoBehavoir
	//----------------------------------------------------------------

	void Awake()
    {
		_textureStorage = GameManager.instance.textureStorage;

		buttonClose.SetAction( Close );
		buttonFav.SetAction( OnChangeFav );
	}

	public void SetData( CardGangster card, bool showMenuOnlyContent, bool autoRemoveNewAttribute )
	{
		_card = card;
		_cardUI = CreatePrefab<CardGangsterViewBig>( "CardGangsterBigView", pvtCard.transform );

		// The NEW mark is cleared only when the caller asks for it and the card is NEW at that
		// moment. The change is saved, the profile recounts its new gangsters, and actionFav lets
		// the owner refresh its own views.
		if(autoRemoveNewAttribute && _card.attribute == CardGangster.ATTRIBUTE.NEW)
		{
			_card.SetAttribute(CardGangster.ATTRIBUTE.NONE);
			GameManager.instance.Save();
			GameManager.instance.profile.UpdateNewGangsterCount();
			if(actionFav != null)
				actionFav();
		}
	
		// The card view receives the card after the attribute change, because card and _card are
		// the same object.
		_cardUI.SetData( card );	

		// The clan icon is loaded into imageClan using the fixed icon rectangle of the color data.
		_textureStorage.LoadTexture( ref _texClan, imageClan, card.data.color.LoadIcon(), DataGangsterColor.RECT_ICON );
		textName.Text = Zenmetor.Localization.Strings.GetString( card.data.name );
		textRarity.Text = card.data.GetCurRarityStringWithEmpty();
		// Below levelMax the level reads as current out of max, for example 12/40. At or above
		// levelMax the max-level string replaces the numbers. The inline tags color the label gray
		// and the value white.
		if( card.level < _card.data.levelMax )
			textLevel.Text = string.Format( "[#7F8A90]{0} [#FFFFFF]{1}/{2}", Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GANSTER_STAT_LVL"), card.level, card.data.levelMax );
		else
			textLevel.Text = string.Format( "[#7F8A90]{0}: [#FFFFFF]{1}", Zenmetor.Localization.Strings.GetString("IDS_TEXTS_STAT_NAME_LVL"), Zenmetor.Localization.Strings.GetString("IDS_TEXTS_STAT_LVL_MAX") );

		textDesc.Text = Zenmetor.Localization.Strings.GetString( card.data.description );
		textClass.Text = string.Format( "[#7F8A90]{0} [#FFFFFF]{1}", Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GANSTER_STAT_CLASS"), Zenmetor.Localization.Strings.GetString(card.data.dataType.name) );
		textRarityName.Text = Zenmetor.Localization.Strings.GetString(card.data.dataRarity.name);

		// The description text is visible only for evolution-material or enhancement-material
		// cards.
		textDesc.gameObject.SetActiveRecursively( _card.data.isEvoMaterial 
													 || _card.data.isEnhMaterial );


		// For evolution material, the content and its placers go to preset position 0, the stats
		// block is hidden, and the background is 152 units tall. This branch fills no XP, cost,
		// skill or favourite label texts.
		if(_card.data.isEvoMaterial)
		{
			pvtContent.SetPosition(0);
			pvtGangsterInfo.SetActiveRecursively(false);

			textClass.GetComponent<MultiPlacer>().SetPosition(0);
			imageDivider.SetPosition(0);
			textDesc.GetComponent<MultiPlacer>().SetPosition(0);
			imageContent.SetHeight(152);
		}
		else
		{
			// All other cards restore the initial placer positions, hide the evolution block and
			// use a 176-unit background.
			pvtContent.SetInitPosition();
			pvtEvoInfo.SetActiveRecursively(false);

			textClass.GetComponent<MultiPlacer>().SetInitPosition();
			imageDivider.SetInitPosition();
			textDesc.GetComponent<MultiPlacer>().SetInitPosition();		
			imageContent.SetHeight(176);

			textXP.Text = Utils.NumToStr( card.xp );
			// The bar shows the current xp against requiredXP.
			barXP.SetProgress( card.xp, card.requiredXP );
			
			textCost.Text = string.Format( "[#7F8A90]{0} [#FFFFFF]{1}", Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GANSTER_STAT_COST"), card.data.cost );
			textCounter.Text = string.Format( "[#7F8A90]{0} [#FFFFFF]{1}", Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GANSTER_STAT_COUNTER"), card.data.counter );
			// Without an active ability, the skill name reads "none" and its description, level
			// and cooldown texts are hidden. With one, these texts are filled and the ability icon
			// is loaded into imageIcon.
			if( card.data.abilityActive == null )
			{
				textSkill.Text = string.Format( "[#7F8A90]{0} [#FFFFFF]{1}", Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GANSTER_STAT_SKILL"), Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GANGSTER_SKILL_NONE") );
				textSkillDesc.gameObject.SetActiveRecursively( false );
				textSkillLevel.gameObject.SetActiveRecursively(false);
				textSkillCounter.gameObject.SetActiveRecursively( false );
			}
			else
			{
				textSkill.Text = string.Format( "[#7F8A90]{0} [#FFFFFF]{1}", Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GANSTER_STAT_SKILL"), Zenmetor.Localization.Strings.GetString(card.data.abilityActive.name) );
				textSkillDesc.Text = card.GetAbilityActiveDescription();
				textSkillLevel.Text = string.Format( "[#7F8A90]{0} [#FFFFFF]{1} {2}", Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GANSTER_STAT_SKILL_LVL"), 'ѩ', card.abilityLevel );
				// The gray and white color tags are passed as format arguments together with the
				// cooldown value.
				textSkillCounter.Text = Zenmetor.Localization.Strings.GetStringFormat( "IDS_TEXTS_GANGSTER_ABILITY_CHARGE_IN", "[#7F8A90]", "[#FFFFFF]", card.abilityCooldown );
				_textureStorage.LoadTexture( ref _texAbilityIcon, imageIcon, card.data.abilityActive.LoadIcon() );
			}
			
			if( card.data.abilityPassive == null )
			{
				textLeaderSkill.Text = string.Format( "[#7F8A90]{0} [#FFFFFF]{1}", Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GANSTER_STAT_LEADER_SKILL"), Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GANGSTER_SKILL_NONE") );
				textLeaderSkillDesc.gameObject.SetActiveRecursively( false );
			}
			else
			{
				textLeaderSkill.Text = string.Format( "[#7F8A90]{0} [#FFFFFF]{1}", Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GANSTER_STAT_LEADER_SKILL"), Zenmetor.Localization.Strings.GetString(card.data.abilityPassive.name) );
				textLeaderSkillDesc.Text = card.GetAbilityPassiveDescription();
			}
		
			// When showMenuOnlyContent is true, pvtMenuOnly is shown and pvtCard keeps its initial
			// position; when it is false, the card moves to placer position 0.
			pvtMenuOnly.SetActiveRecursively( showMenuOnlyContent );

			if(showMenuOnlyContent)
				pvtCard.SetInitPosition();
			else
				pvtCard.SetPosition(0);

			// This sets the favourite button label for the non-evolution layout.
			UpdateData();
		}

		// The "WaitBigInfo" tutorial step is finished on every call, whichever layout was chosen.
		Tutorial.FinishFunctionIfExist( "WaitBigInfo" );
	}

	public void UpdateData()
	{
		// The button offers "remove" while the card is FAV and "add" for any other attribute.
		buttonFav.SetContentText( Zenmetor.Localization.Strings.GetString(_card.attribute == CardGangster.ATTRIBUTE.FAV ? "IDS_TEXTS_GANG_DEL_FAV_BTN" : "IDS_TEXTS_GANG_ADD_FAV_BTN" ) );
	}
	
	public override void ReleaseData()
	{
		_textureStorage.UnloadTexture( ref _texAbilityIcon );
		_textureStorage.UnloadTexture( ref _texClan );
		// _cardUI is still null if SetData never ran, so it is checked before being released.
		if( _cardUI != null ) _cardUI.ReleaseData();
	}
	
	public override void OnCloseWindow()
	{
		base.OnCloseWindow();
		ReleaseData();
		CallAction( ref actionPopupClosed );
		Tutorial.FinishFunctionIfExist( "ShowTip" );
	}


	public void OnChangeFav()
	{
		// The toggle maps FAV to NONE and every other attribute, NEW included, to FAV. The label
		// is refreshed before the save, and actionFav then notifies the owner.
		_card.SetAttribute( _card.attribute == CardGangster.ATTRIBUTE.FAV ? CardGangster.ATTRIBUTE.NONE : CardGangster.ATTRIBUTE.FAV );
		UpdateData();
		GameManager.instance.Save();
		if(actionFav != null)
			actionFav();
	}

}
