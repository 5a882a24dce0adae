/*
 * Compact gangster card that shows a portrait, the rarity text and a row of colored stars built
 * from a tag number. Holding calls actionHold, which by default opens the big info popup without
 * favorite controls. The portrait is loaded and released through the shared texture storage.
 */
using System;
using UnityEngine;

public class CardGangsterViewLite : CardViewBase
{
	public SelButtonView buttonSelection;
	
	public SimpleSprite	imageIcon;
	public SpriteText	textRarity;
	public SpriteText	textStars;
	public Action<CardGangsterViewLite> actionHold;
	
	private Texture2D			_texPortrait;
	private TextureStorage		_textureStorage;
	
	private CardGangster _card;
	
	public CardGangster card
	{
		get { return _card; }
	}

	/// <summary>
	/// Star colors indexed by digit position, ones digit first.
	/// </summary>
	string[] STR_COLORS = {Consts.STR_COLOR_TEXT_PALE_RED, Consts.STR_COLOR_TEXT_PALE_YELLOW, Consts.STR_COLOR_TEXT_PALE_GREEN};
	
	void Awake()
	{
		_textureStorage = GameManager.instance.textureStorage;
		actionHold = OnHoldAction;
	}


	public void SetData(CardGangster card, int tag)
	{
		_card = card;
		_textureStorage.LoadTexture(ref _texPortrait, imageIcon, _card.data.LoadIcon(), DataGangster.RECT_ICON);
		textRarity.Text = _card.data.GetCurRarityStringWithEmpty();
		
		string starsStr = string.Empty;
		
		int starIndex = 0;

		// Reads the tag one decimal digit at a time, lowest first. Each nonzero digit prepends a
		// star colored by its position; e.g. tag 101 gives two stars, the hundreds one (color
		// index 2) before the ones one (index 0). A tag of zero or less gives no stars.
		while (tag > 0)
		{
			int curRarity = tag % 10;
			
			if (curRarity > 0)
			{
				starsStr = STR_COLORS[starIndex] + Consts.STR_ICON_STAR + starsStr;
			}
			tag = tag / 10;
			starIndex++;
		}
		textStars.Text = starsStr;
	}


	public override void ReleaseData()
	{
		_textureStorage.UnloadTexture(ref _texPortrait);
	}
	
	
	public float GetWidth()
	{
		return buttonSelection.view.width;
	}
	
	
	public float GetHeight()
	{
		return buttonSelection.view.height;
	}
	
	public void OnHoldAction(CardGangsterViewLite selectedCard)
	{
		if (_card != null)
		{
			PopupGangsterInfoBig infoPopup = WindowManager.instance.ShowWindow<PopupGangsterInfoBig>("PopupGangsterInfoBig");
			infoPopup.SetData(selectedCard.card, false, false);
		}
	}

	void OnHold()
	{
		if (actionHold != null)
		{
			actionHold(this);
		}
	}

	public void InvokeHold()
	{
		OnHold();
	}
}
