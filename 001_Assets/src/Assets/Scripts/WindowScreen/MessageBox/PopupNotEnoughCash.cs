/*
 * Offers to cover a soft-currency shortfall by spending hard currency at a level-scaled rate.
 * SetData computes the deficit and its hard cost. OnConvert either converts straight away or
 * starts an in-app purchase of the smallest suitable hard pack. In that case EndBuy finishes the
 * conversion once the purchase has returned and the money suffices.
 */
using UnityEngine;
using Zenmetor.Localization;
using static AJavaTools;

public class PopupNotEnoughCash : WindowModal
{
    public SpriteText textSubtitle;
    public SpriteText textCurrencyFrom;
    public SpriteText textCurrencyTo;
    public SlicedButtonView buttonConvert;
    public SlicedButtonView buttonCancel;
    
    private PlayerProfile _profile;
    private Money _moneyCost = new Money();
    private Money _moneyDeficit = new Money();

    private void Awake()
    {
        buttonConvert.SetAction(OnConvert);
        buttonCancel.SetAction(Close);
    }

    public void SetData(Money moneyRequired, int level)
    {
        _profile = GameManager.instance.profile;

        Money moneyCur = _profile.money.ToMoney();
        // The deficit is required minus current money; Naturalize is applied before it is used.
        _moneyDeficit = moneyRequired - moneyCur;
        _moneyDeficit.Naturalize();

        float ratio = GameManager.instance.consts.hcToSCConvertRatio;
        float coef = GameManager.instance.consts.hcToSCConvertRatioLogCoef;

        // The rate grows with level: hard = soft deficit / (ratio * (1 + (level - 1) * coef)).
        // E.g. 1000 soft, ratio 10, coef 0.5 and level 3 give 1000 / 20 = 50 hard. At level 1 it
        // is just deficit / ratio.
        float hardForDeficit = (float)_moneyDeficit.soft / (ratio * (1 + ((float)level - 1) * coef));

        // Rounded up, so a fractional cost like 12.1 hard charges 13.
        _moneyCost = new Money(0, Mathf.CeilToInt(hardForDeficit), 0);

        textSubtitle.Text = Strings.GetStringFormat("IDS_TEXTS_NEC_SUBTITLE", new object[] { _moneyDeficit.ToIconStringSC() });
        textCurrencyFrom.Text = _moneyCost.ToIconString();
        textCurrencyTo.Text = _moneyDeficit.ToIconStringSC();
    }

    private void OnConvert()
    {
        if (_profile.IsMoneyEnough(_moneyCost))
        {
            Convert();
            PopupSimple popup = WindowManager.instance.ShowSimplePopup();
            popup.Init(string.Empty, Strings.GetString("IDS_TEXTS_NEC_SUCCESSFULL_MSG"), Strings.GetString("IDS_TEXTS_BTN_OK"), null);
        }
        else
        {
            // The hard still missing after counting current money decides which pack to buy.
            Money moneyExceed = _moneyCost - GameManager.instance.profile.money.ToMoney();
            moneyExceed.Naturalize();
            ShopConfig shop = GameManager.instance.GetShopConfig();
            ShopConfigGroup group = shop.groups[0];
            if (group != null)
            {
                CurrencyShopItem curHardPack = null;
                foreach (var itemRef in group.itemRefs)
                {
                    CurrencyShopItem item = itemRef.item as CurrencyShopItem;
                    // Only hard-currency items whose product id lacks the excluded marker, and
                    // whose amount exceeds the missing hard, are candidates. Of these, the
                    // smallest is kept.
                    if (item != null && item.productId.IndexOf("com.zenmetor.btg2.fake.gameiap") == -1 && item.currency.Equals("h") && item.amount > moneyExceed.hard)
                    {
                        if(curHardPack == null || curHardPack.amount > item.amount)
                        {
                            curHardPack = item;
                        }
                    }
                }

                // If no pack qualifies, the tap does nothing and the popup stays open.
                if (curHardPack != null)
                {
                    // EndBuy must be registered before the transaction starts, so that the result
                    // of the purchase reaches this popup.
                    GameManager.instance.iapProcessor.actionEndBuy = EndBuy;
                    Zenmetor.IAP.StartTransaction(curHardPack.productId);
                    StartBuy();
                }
            }
        }
    }

    private void Convert()
    {
        // Spends the hard cost first, then credits the soft deficit, and closes the popup.
        _profile.SpendMoney(_moneyCost, GWalletTransaction.DEBIT_IN_APP_PURCHASE, "Convert spend money " + _moneyCost.ToIconString());
        _profile.AddMoney(_moneyDeficit, GWalletTransaction.DEBIT_IN_APP_PURCHASE, "Convert add money " + _moneyDeficit.ToIconString());
        Close();
    }

    public void StartBuy()
    {
        // Blocks activity while the purchase runs; EndBuy lifts the block whatever the outcome.
        Dialogs.SetBlockActivity(true);
    }

    public void EndBuy()
    {
        Dialogs.SetBlockActivity(false);
        if (_profile.IsMoneyEnough(_moneyCost))
        {
            Convert();
        }
    }
}
