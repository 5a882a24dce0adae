/*
 * Ties a map building to a house card and turns a tap on it into a fight for that card, or into an
 * energy popup when the player can't afford it. Setup sends tap events from the controller's
 * button into OnPointerPressed. The map camera can also call OnPointerPressed directly. Bind must
 * run before any tap or status change, since those paths read the card.
 */
using UnityEngine;
using Zenmetor.Localization;

public class BuildingHouse : Building 
{
    protected const int LOOT_CURRENCY_HC = 10;
    protected const int LOOT_CURRENCY_SC = 20;

    private CardHouse _card;

    public CardHouse card
    {
        get { return _card; }
    }
    
    /// <summary>
    /// Taps on a locked card do nothing, but the tutorial tip function is finished in every case.
    /// </summary>
    public override void OnPointerPressed()
	{
        if (_card.status != CardHouse.STATUS.LOCKED)
        {
            GoToFight();
        }
        Tutorial.FinishFunctionIfExist("ShowTip");
	}

	protected override void Setup()
	{
		base.Setup();
		_controller.button.SetInputDelegate(OnButtonPressed);
    }
    
	private void OnButtonPressed( ref POINTER_INFO ptr )
	{
		if( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
		{
			OnPointerPressed();
		}
	}
    
    public void Bind(CardHouse card)
    {
        _card = card;
        UpdateStatus();
    }
    
    /// <summary>
    /// Resets the icon pivot, pushes the card and building data to the controller, and destroys any
    /// icon sprite left from an earlier call.
    /// </summary>
    public void UpdateStatus()
    {
		PackedSprite sprite = null;
		_controller.pvtIconAnim.localPosition = Vector3.zero;
		
        _controller.SetData(card, _data);

		if (_spriteIcon != null)
		{
			DestroyImmediate(_spriteIcon.gameObject);			
		}
		
		// Create Sprite.
		if (sprite != null)
		{
			_spriteIcon = CreatePrefab<PackedSprite>(sprite, _controller.pvtIconAnim);
		}
    }

    public void SetStatus(CardHouse.STATUS status)
    {
        card.SetStatus(status);
        UpdateStatus();
    }

    /// <summary>
    /// If the required energy is above the player's maximum, no refill can help, so only a notice
    /// is shown. If it is only above current energy, the add-energy popup opens for this card. For
    /// example, required 12 with max 10 gives the notice, while required 8 with max 10 and current
    /// 5 opens the popup.
    /// </summary>
    public void GoToFight()
    {
        PlayerProfile profile = GameManager.instance.profile;

        if (_card.GetRequiredEnergy() > profile.maxPower)
        {
            string txt1 = Strings.GetString("IDS_TEXTS_NOT_ENOUGH_ENERGY");
            string txt2 = Strings.GetString("IDS_TEXTS_NOT_ENOUGHT_ENERGY_MSG");
            string txt3 = Strings.GetString("IDS_TEXTS_BTN_OK");
            
            PopupSimple window = WindowManager.instance.ShowSimplePopup();
            window.Init(txt1, txt2, txt3, null);
        }
        else if (_card.GetRequiredEnergy() > profile.energy.value)
        {
            string txt1 = Strings.GetString("IDS_TEXTS_NOT_ENOUGH_ENERGY");
            
            PopupAddEnergy window = WindowManager.instance.ShowWindow<PopupAddEnergy>("PopupAddEnergy");
            window.Init(profile.energy, profile.maxPower, txt1, _card.id);
        }
        else
        {
            _menuManager.GoFight(_card);
        }
    }
}
