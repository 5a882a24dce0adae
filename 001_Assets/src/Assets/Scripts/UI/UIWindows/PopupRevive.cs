/// <summary>
/// Asks whether to revive a gangster. SetData shows the card in a big view, loads its clan icon
/// into the texture storage and sets name, rarity, description and message. Yes and No both close
/// the window and then call actionRevive or actionReviveRefuse if one is set. Closing releases the
/// icon texture and the card view, then calls actionClosed.
/// </summary>
public class PopupRevive : WindowModal 
{
	public System.Action actionClosed;
	
	public SpriteText textName;
	public SpriteText textRarity;
	public SpriteText textClass;
	public SpriteText textDesc;
	public SpriteText textMessage;
	public UnityEngine.Transform pvtCard;
	public SimpleSprite imageClan;
	public SlicedButtonView buttonYes;
	public SlicedButtonView buttonNo;
	
	private TextureStorage _textureStorage;
	private CardGangsterViewBig _cardUI;
	private UnityEngine.Texture2D _texClan;
	
	public System.Action actionRevive;
	public System.Action actionReviveRefuse;
	
	void Awake()
	{
		_textureStorage = GameManager.instance.textureStorage;
		buttonYes.SetAction(OnYes);
		buttonNo.SetAction(OnNo);
	}
	
	public void SetData(CardGangster card, string desc, string message)
	{
		_cardUI = CreatePrefab<CardGangsterViewBig>("CardGangsterBigView", pvtCard.transform);
		_cardUI.SetData(card);
		_textureStorage.LoadTexture(ref _texClan, imageClan, card.data.color.LoadIcon(), DataGangsterColor.RECT_ICON);
		textName.Text = Zenmetor.Localization.Strings.GetString(card.data.name);
		textRarity.Text = card.data.GetCurRarityStringWithEmpty();
		textDesc.Text = desc;
		textMessage.Text = message;
	}
	
	public override void ReleaseData()
	{
		_textureStorage.UnloadTexture(ref _texClan);
		// _cardUI is created only in SetData, so it is null if the window closes before SetData
		// runs.
		if (_cardUI != null)
		{
		    _cardUI.ReleaseData();
		}	
	}

	public override void OnCloseWindow()
	{	
		base.OnCloseWindow();
		ReleaseData();
		CallAction(ref actionClosed);
	}
	
	private void OnYes()
	{
		Close();
		if (actionRevive != null)
		{
			actionRevive();
		}
	}
	
	private void OnNo()
	{
		Close();
		if (actionReviveRefuse != null)
		{
			actionReviveRefuse();
		}
	}
};
