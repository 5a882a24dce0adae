/*
 * Popup for a special map that previews either a gangster or an item, depending on specialWeekly.
 * For weekly maps the first special tag becomes a card, shown in a card view that is reused or
 * newly created, and the Info button opens a large info popup for that card. Otherwise the tag
 * names an icon resource, loaded into imageBack through the shared texture storage, and
 * ReleaseData unloads it.
 */
using System;
using Zenmetor.Localization;
using UnityEngine;

public class PopupSpecialMap : PopupSpecialMapBase
{
    public SpriteText textGangsterDescription;
    public SimpleSprite imageBack;

    public SlicedButtonView buttonInfo;

    public Transform pvtCard;
    public GameObject pvtGangster, pvtStuff;

    private CardGangster _card;
    private Texture2D _texBack;

    void Awake()
    {
        Init();
        buttonInfo.SetAction(OnInfo);
    }


    public override void SetData(DataMap data)
    {
        base.SetData(data);

        textTitle.Text = Strings.GetString(_data.name); 
        buttonInfo.SetContentText(Strings.GetString("IDS_TEXTS_GANGSTER_INFO_BTN"));
        
        
        //gangster preview
        if (_data.specialWeekly)
        {
            pvtStuff.SetActiveRecursively(false);
         
            // Example: the tag "abc=5" splits into "abc" and "5". "abc" becomes the card id, and
            // the whole array goes to Utils.GetParamFromArray for the level.
            string[] parameters = _data.specialTags[0].Split('=');
            string id = parameters[0];
            int level = Utils.GetParamFromArray(parameters, 1, 1); 
            
            _card = CardGangster.CreateGangsterCard(id, level, 0, 1, 0);

            textGangsterDescription.Text = Strings.GetString(_data.description);

            //gangster preview
            CardGangsterView cardView;

            // The first child of pvtCard is reused, so repeated SetData calls don't stack extra
            // card views.
            if (pvtCard.GetChildCount() > 0)
            {
                cardView = pvtCard.GetChild(0).GetComponent<CardGangsterView>();
            }
            else
            {
                cardView = CreatePrefab<CardGangsterView>("CardGangsterView", pvtCard);
            }

            cardView.SetData(_card);
        }
        else
        {
            pvtGangster.SetActiveRecursively(false);
            //image stuff preview

            textStuffDescription.Text = Strings.GetString(_data.description);

            Texture2D texStuffIcon = Resources.Load(string.Format("Icons/{0}/{1}", QualityManager.GetFolderName("Specials"), _data.specialTags[0])) as Texture2D;
            _textureStorage.LoadTexture(ref _texBack, imageBack, texStuffIcon);
        }

        UpdateTime();
    }

    public override void ReleaseData()
    {
        _textureStorage.UnloadTexture(ref _texBack);
    }

    public void OnInfo()
    {
        var window = WindowManager.instance.ShowWindow<PopupGangsterInfoBig>("PopupGangsterInfoBig");
        window.SetData(_card, false, false);
    }
}
