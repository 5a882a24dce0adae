/*
 * Shows a gangster card next to an older copy of the same card and marks each stat that rose with
 * a green "+difference" suffix, under a title taken from the training-results string. SetData
 * creates the card view under pvtCard, fills every text from the two cards and connects the card
 * view's favourite refresh to RefreshContent. The Info button forwards to that card view, so
 * SetData has to run before OnInfo can work. Closing the window releases data, calls
 * actionPopupClosed and finishes a pending "ShowTip" tutorial step.
 */
using UnityEngine;
using System;

public class PopupGangsterInfo : WindowModal
{
	//----------------------------------------------------------------
	// field
	//----------------------------------------------------------------

	public Action actionPopupClosed;

	public SlicedButtonView buttonInfo;

	public SlicedButtonView buttonClose;
	public SpriteText textTitle;
	public SpriteText textLevel;
	public SpriteText textSkillLevel;
	public SpriteText textHP;
	public SpriteText textDamage;
	public SpriteText textPrice;


	public SpriteText textCost;
	public SpriteText textSkill;
	public SpriteText textLeaderSkill;
	public Transform pvtCard;

	private CardGangsterView _cardView;

	private CardGangsterView	_cardUI;

	//----------------------------------------------------------------
	// MonoBehavoir
	//----------------------------------------------------------------

	void Awake()
    {
		// The buttons are bound once here, but OnInfo needs _cardUI, which only exists after
		// SetData has run.
		buttonClose.SetAction( Close );
		buttonInfo.SetAction( OnInfo );
	}

  
	//Needed an old data in order to show diffrence
	public void SetData( CardGangster card, CardGangster cardOld, int lbPoints )
	{
		// Each call creates a new card view under pvtCard, and _cardUI keeps a reference only to
		// the newest one.
		_cardUI = CreatePrefab<CardGangsterView>( "CardGangsterView", pvtCard );
		_cardUI.SetData( card );
		// When the card view reports a favourite change, RefreshContent makes it re-read its data.
		_cardUI.actionRefreshFav = RefreshContent;
			
		// The points-gained part is added to the title only when lbPoints is positive; zero or a
		// negative value shows the plain title.
		if( lbPoints > 0)
			textTitle.Text = string.Format("{0}        {1} {2}", Zenmetor.Localization.Strings.GetString("IDS_TEXTS_TRAINING_RESULTS_TITLE"), Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GANG_TR_PTS_GAINED"), Utils.ToStringLP(lbPoints));
		else
			textTitle.Text = Zenmetor.Localization.Strings.GetString("IDS_TEXTS_TRAINING_RESULTS_TITLE");
		// An unchanged stat shows just the new value. A changed stat shows the old value, then the
		// green color tag, then "+" and the difference; for example, old level 5 and new level 7
		// give "5", the tag, then "+2".
		if (card.level == cardOld.level )
			textLevel.Text = card.level.ToString();
		else
			textLevel.Text = String.Format("{0}{1}+{2}",cardOld.level,Consts.STR_COLOR_TEXT_LAZY_GREEN,(card.level - cardOld.level));
		
		// Damage, health and skill level follow the same pattern as the level, but put a fixed
		// glyph character and a space in front of the number.
		if (card.damage == cardOld.damage )
			textDamage.Text = String.Format("{0} {1}",'ѣ',card.damage);
		else
			textDamage.Text = String.Format("{0} {1}{2}+{3}",'ѣ',cardOld.damage,Consts.STR_COLOR_TEXT_LAZY_GREEN,(card.damage - cardOld.damage));
		
		if (card.health == cardOld.health )
			textHP.Text = String.Format("{0} {1}",'ѧ',card.health);
		else
			textHP.Text = String.Format("{0} {1}{2}+{3}",'ѧ',cardOld.health,Consts.STR_COLOR_TEXT_LAZY_GREEN,(card.health - cardOld.health));
		
		if (card.abilityLevel == cardOld.abilityLevel )
			textSkillLevel.Text = String.Format("{0} {1}",'ѩ',card.abilityLevel);
		else
			textSkillLevel.Text = String.Format("{0} {1}{2}+{3}",'ѩ',cardOld.abilityLevel,Consts.STR_COLOR_TEXT_LAZY_GREEN,(card.abilityLevel - cardOld.abilityLevel));
		
		textPrice.Text = card.sellCost.ToIconString();
			
		textCost.Text = card.data.cost.ToString();

		// A missing active ability or a missing passive ability shows the localized "none" string
		// instead of a name.
		if( card.data.abilityActive != null )
		{
			textSkill.Text = Zenmetor.Localization.Strings.GetString(card.data.abilityActive.name);
		}
		else
		{
			textSkill.Text = Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GANGSTER_SKILL_NONE");
		}

		if( card.data.abilityPassive != null )
		{
			textLeaderSkill.Text = Zenmetor.Localization.Strings.GetString(card.data.abilityPassive.name);
		}
		else
		{
			textLeaderSkill.Text = Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GANGSTER_SKILL_NONE");
		}
	}

	public void OnInfo()
	{
		// Hands the tap to the card view's hold handler; _cardUI is null until SetData has created
		// it.
		_cardUI.InvokeHold();
	}
	
	//---------------------------------------------------------------------------------
	void RefreshContent()
	//---------------------------------------------------------------------------------
	{
		_cardUI.UpdateData();
	}
	
	/// <summary>
	/// The steps run in this order: base close, then ReleaseData, then the caller's callback, then
	/// the tutorial step.
	/// </summary>
	public override void OnCloseWindow()
	{
		base.OnCloseWindow();
		ReleaseData();
		CallAction( ref actionPopupClosed );
		Tutorial.FinishFunctionIfExist( "ShowTip" );
	}
}
