/*
 * Free gold popup that loads three store icons plus a random character portrait and sets the
 * colored title texts. SetData assigns _textureStorage, so it must run before ReleaseData, which
 * unloads all four textures when the popup closes.
 */
using UnityEngine;

public class PopupFreeGold : WindowModal
{
	public SlicedButtonView buttonClose;

	public SlicedButtonView buttonTapjoy;

	public SlicedButtonView buttonAdcolony;

	public SimpleSprite tapjoyIcon;

	public SimpleSprite adcolonyIcon;

	public SimpleSprite trainsIcon;

	public SimpleSprite personIcon;

	public SpriteText title;

	public SpriteText videoCost;

	public SpriteText moreFree;

	private Texture2D _texTapjoyIcon;

	private Texture2D _texAdcolonyIcon;

	private Texture2D _texTrainsIcon;

	private Texture2D _texPersonIcon;

	private TextureStorage _textureStorage;

	private string tapjoyIconName = "Icons/Store/Add3Gold";

	private string adcolonyIconName = "Icons/Store/camera";

	private string trainsIconName = "Icons/Store/trains";

	private void Awake()
	{
		buttonClose.SetAction(Close);
		buttonTapjoy.SetAction(OnTapjoy);
		buttonAdcolony.SetAction(OnAdcolony);
	}

	public override void SetData()
	{
		object loadedTexture = Resources.Load(tapjoyIconName);
		_textureStorage = GameManager.instance.textureStorage;
		Texture2D logo = loadedTexture as Texture2D;
		_textureStorage.LoadTexture(ref _texTapjoyIcon, tapjoyIcon, logo);
		object loadedTexture2 = Resources.Load(adcolonyIconName);
		Texture2D logo2 = loadedTexture2 as Texture2D;
		_textureStorage.LoadTexture(ref _texAdcolonyIcon, adcolonyIcon, logo2);
		object loadedTexture3 = Resources.Load(trainsIconName);
		Texture2D logo3 = loadedTexture3 as Texture2D;
		_textureStorage.LoadTexture(ref _texTrainsIcon, trainsIcon, logo3);
		// The portrait comes from a random character with a tag greater than 2 and uses the big
		// icon rectangle.
		DataGangster randomGangsterWithTagGreaterThan = Helpers.GetRandomGangsterWithTagGreaterThan(2);
		Texture2D logo4 = randomGangsterWithTagGreaterThan.LoadBigIcon();
		_textureStorage.LoadTexture(ref _texPersonIcon, personIcon, logo4, DataGangster.RECT_ICON_BIG);
		// Both texts are prefixed with the high-currency color code; the second also ends with a
		// fixed glyph character.
		title.Text = Money.STR_COLOR_HC + Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GET_FREE_GOLD");
		moreFree.Text = Money.STR_COLOR_HC + Zenmetor.Localization.Strings.GetString("IDS_TEXTS_MORE_FREE") + " " + '\u046b';
	}

	public override void OnCloseWindow()
	{
		base.OnCloseWindow();
		ReleaseData();
	}

	private void OnTapjoy()
	{
		Helpers.ShowTapjoy();
		// Opens the free gold offer, then closes this popup.
		Close();
	}

	private void OnAdcolony()
	{
		Close();
	}

	public override void ReleaseData()
	{
		_textureStorage.UnloadTexture(ref _texTapjoyIcon);
		_textureStorage.UnloadTexture(ref _texAdcolonyIcon);
		_textureStorage.UnloadTexture(ref _texTrainsIcon);
		_textureStorage.UnloadTexture(ref _texPersonIcon);
	}
}
