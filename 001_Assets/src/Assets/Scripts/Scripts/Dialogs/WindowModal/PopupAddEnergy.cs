/*
 * Shows an out-of-energy modal that offers to refill the player's energy for a price read from the
 * shop config, with a countdown until energy restores on its own. Init must run before the first
 * Update, because Update reads the stored energy and refill cost. A refill tap either spends the
 * cost and adds maxPower energy or, when funds are short, opens a mini bank for the missing
 * amount. Both buttons close the current window through DialogButton before their action runs.
 * When the countdown reaches zero, the shown cost drops to zero.
 */
using UnityEngine;
using Zenmetor.Localization;
using System;

public class PopupAddEnergy : WindowModal
{
    /// <summary>
    /// Pairs a sliced button with its label and routes taps through OnButtonTap, so the current
    /// window closes before the caller's action runs.
    /// </summary>
    [Serializable]
    public class DialogButton
    {
        public SlicedButtonView button;
        public SpriteText text;
        private Action actionTap;
        public void Init(string label, Action actionTap)
        {
            button.SetContentText(label);
            this.actionTap = actionTap;
            if (button != null)
            {
                button.SetAction(OnButtonTap);
            }
        }

        public void SetActive(bool state)
        {
            if (button != null)
            {
                button.gameObject.SetActiveRecursively(state);
            }
        }

        private void OnButtonTap()
        {
            if (WindowManager.instance != null)
            {
                WindowManager.instance.CloseCurWindow();
            }

            if (actionTap != null)
            {
                actionTap();
            }
        }
    }

    /// <summary>
    /// The numeric values are passed to the out-of-energy analytics event as the player's choice.
    /// </summary>
    public enum ActionType
    {
        Purchased = 1,
        Ignored = 0
    }

    public DialogButton buttonRefillHC = new DialogButton();
    public DialogButton buttonClose = new DialogButton();

    public SpriteText textTitle;
    public SpriteText textTimer;
    public SpriteText textTimerTitle;

    private PlayerEnergy _energy;
    private int _maxPower;
    private Money _refillCost;
    private string _houseID;
    private string _currency;

    public void Init(PlayerEnergy energy, int maxPower, string strTitle, string houseID)
    {
        _energy = energy;
        _maxPower = maxPower;
        _houseID = houseID;
        textTitle.Text = strTitle;
        textTimerTitle.Text = Strings.GetString("IDS_TEXTS_TIME_TO_RESTORE_ENERGY");

        // The fallbacks of 1 and "h" apply when no currency shop item with the refill id exists;
        // otherwise the loop takes the first match and stops.
        int price = 1;
        _currency = "h";
        ShopConfig shopConfig = GameManager.instance.GetShopConfig();
        for (int i = 0; i < shopConfig.items.Count; i++)
        {
            if ("BTG2_REFILL_ENERGY" == shopConfig.items[i].id && shopConfig.items[i] is CurrencyShopItem)
            {
                CurrencyShopItem shopItem = shopConfig.items[i] as CurrencyShopItem;
                price = shopItem.amount;
                _currency = shopItem.currency;
                break;
            }
        }
        _refillCost = new Money(price, _currency);

        string strText = Strings.GetString("IDS_TEXTS_REFILL");
        strText += _refillCost.ToIconString();
        buttonRefillHC.Init(strText, OnRefillTap);

        buttonClose.Init(string.Empty, OnCloseTap);
    }

    private void SendAnalytics(ActionType action)
    {
        // Analytics are sent only when a house id was given; without a current map, the map id is
        // reported as "undefine".
        if (string.IsNullOrEmpty(_houseID) == false)
        {
            string mapId = "undefine";
            CardMap currentMap = GameManager.instance.GetCurrentMap();
            if (currentMap != null)
            {
                mapId = currentMap.id;
            }

            GameAnalytics.PveOutOfEnergy(mapId, _houseID, action, _energy.value, GameManager.instance.profile.level);
        }
    }

    private void OnCloseTap()
    {
        SendAnalytics(ActionType.Ignored);
    }

    private void OnRefillTap()
    {
        GameAnalytics.AddEnergy(Helpers.GetCurrentScreen(), GameManager.instance.profile.level);
        // If the profile cannot cover the cost, only the missing amount is offered in the mini
        // bank, and no energy is added.
        if (!GameManager.instance.profile.IsMoneyEnough(_refillCost))
        {
            //Open the banks
            Money moneyOffer = GameManager.instance.profile.GetDeficitMoney(_refillCost);

            if (!Dialogs.DisableNetworkMiniBankPopup(moneyOffer))
            {
                PopupBankMini popup = WindowManager.instance.ShowWindow<PopupBankMini>("PopupBankMini");
                popup.SetData(moneyOffer);
            }
        }
        else
        {
            // Spend money
            GameManager.instance.profile.SpendMoney(_refillCost, GWalletTransaction.DEBIT_IN_APP_PURCHASE, "Refill");
            GameAnalytics.MoneySpend(_refillCost, GameManager.instance.profile.level, "EnergyRestore");
            GameAnalytics.HCConsumablePurchased("EnergyRestore", "Gameplay", GameManager.instance.profile.level, _refillCost.hard);

            // Restore energy
            _energy.AddEnergy(_maxPower);
            CommonLogger.Energy(GameManager.instance.profile, _refillCost, _maxPower);
            SendAnalytics(ActionType.Purchased);

            // Progress is saved after both the spending and the energy change, so one save holds
            // both.
            GameManager.instance.SaveProgress();
            GameManager.instance.profile.EventStatusChanged();
        }
    }

    private void Update()
    {
        // The remaining seconds are split into a zero-padded clock; for example, 3725 gives 1
        // hour, 2 minutes and 5 seconds, shown as 01:02:05.
        int time = _energy.GetRemaindSeconds();
        if (time > 0)
        {
            int hours = time / 3600;
            int minutes = (time / 60) % 60;
            int seconds = time % 60;
            textTimer.Text = String.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
        }
        else if (_refillCost.hard > 0 || _refillCost.soft > 0 || _refillCost.points > 0)
        {
            // This branch is reached when the timer has run out and some part of the cost is still
            // nonzero. After the cost is reset to zero in the same currency, the condition fails,
            // so the label and timer are rewritten only once.
            _refillCost = new Money(0, _currency);
            string strText = Strings.GetString("IDS_TEXTS_REFILL");
            strText += _refillCost.ToIconString();
            buttonRefillHC.text.Text = strText;
            textTimer.Text = String.Format("{0:00}:{1:00}:{2:00}", 0, 0, 0);
        }
    }

    /// <summary>
    /// The back key acts like the close button when that button has an action, and reports the key
    /// as handled; otherwise it lets the key pass on.
    /// </summary>
    public override bool HandleBackKey()
    {
        if (buttonClose.button.action != null)
        {
            buttonClose.button.action();
            return true;
        }
        return false;
    }
}
