/*
 * Shows a large gangster card: a background tinted by the card color with a back texture, a big
 * portrait, and damage and health lines for non-evo cards. Both textures are loaded through the
 * shared texture storage and released by ReleaseData. SetLayerRecursively moves this object and
 * every child object carrying a MonoBehaviour onto one layer.
 */
using UnityEngine;


public class CardGangsterViewBig : CardViewBase
{
	public SimpleSprite		imageBG;
	public SimpleSprite		imageIcon;

	public SpriteText		textHealth;
	public SpriteText		textDamage;
	
	public GameObject		pvtGangsterInfo;
	
	private TextureStorage	_textureStorage;
	private Texture2D		_texGangster;
	private Texture2D		_texBack;
	
	private CardGangster	_card;
	
	
	void Awake()
	{
		_textureStorage = GameManager.instance.textureStorage;
	}


	public CardGangster card
	{
		get
		{
			return _card;
		}
	}

	
	public void SetData(CardGangster card)
	{
		
		_card = card;
		
		DataGangster data = card.data;
		imageBG.SetColor(data.color.cardColor);
		_textureStorage.LoadTexture(ref _texBack, imageBG, data.LoadBackIcon());
		float damage = _card.damage;
		float health = _card.health;
		
		_textureStorage.LoadTexture(ref _texGangster, imageIcon, data.LoadBigIcon(), DataGangster.RECT_ICON_BIG);
		
		if (data.isEvoMaterial)
		{
			// Evo materials hide the stat block, and nothing in this class turns it back on.
			pvtGangsterInfo.SetActiveRecursively(false);
		}
		else
		{
			SetDamageHealthData(damage, health);
		}
	}


	public override void ReleaseData()
	{
		_textureStorage.UnloadTexture(ref _texGangster);
		_textureStorage.UnloadTexture(ref _texBack);
	}
	
	
	public void SetDamageHealthData(float damage, float health)
	{
		// Each line puts the localized label and the icon with its value into two differently
		// colored spans.
		textDamage.Text = string.Format("[#7F8A90]{0}: [#FFFFFF]{1}{2}", Zenmetor.Localization.Strings.GetString("IDS_TEXTS_DMG"), Consts.STR_ICON_DMG, damage);
		textHealth.Text = string.Format("[#7F8A90]{0}: [#FFFFFF]{1}{2}", Zenmetor.Localization.Strings.GetString("IDS_TEXTS_HP"), Consts.STR_ICON_HP, health);
	}
	
	
	public void SetLayerRecursively(int layer)
	{
		gameObject.layer = layer;
		
		// Only objects that carry a MonoBehaviour are reached; children without one keep their
		// layer.
		MonoBehaviour[] mbs = GetComponentsInChildren<MonoBehaviour>();
		foreach (MonoBehaviour mb in mbs)
		{
			mb.gameObject.layer = layer;
		}
	}
}
