/*
 * Special map popup that lists evo-material gangsters in a paged scroll list, with at most one
 * card per rarity. SetData builds the card list from the database and then resets the scroll list.
 * A rarity qualifies only when the map's special tags hold a non-negative entry for it. The list
 * calls EventFill and EventFree to bind and release card views by index, and EventFill passes each
 * card's rarity tag to its view.
 */
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;

public class PopupSpecialEvoMap : PopupSpecialMapBase
{
    public PageScrollList scrollList;
    public SpriteText textDefDesc;

    private List<CardGangster> _itemList = new List<CardGangster>();

    void Awake()
    {
        Init();

        scrollList.EventFillData = EventFill;
        scrollList.EventFreeData = EventFree;
    }

    public override void SetData(DataMap data)
    {
        base.SetData(data);
        textTitle.Text = Strings.GetString(_data.name);
        textDefDesc.Text = Strings.GetString("IDS_TEXTS_SPECIAL_EVO_DIFFICULTY_DESC");
        textStuffDescription.Text = Strings.GetString(_data.description);
        CreateGangsterList();
        InitScrollListGangsters();
        UpdateTime();
    }

    public override void ReleaseData()
    {
    }

    private void CreateGangsterList()
    {
        _itemList.Clear();
        List<DataGangster> list = GameManager.instance.database.GetItemListByType<DataGangster>();

        foreach (DataGangster data in list)
        {
            // Rarity r reads tag r-1, which must parse to 0 or more. Example: with tags
            // {"5","-1"}, the first material of rarity 1 is added, rarity 2 is excluded by its -1,
            // and rarity 3 has no tag. Later materials of a rarity already added are skipped.
            if (data.isEvoMaterial && !CheckCardByRarity(data.rarity) && GetTag(data.rarity - 1) > -1)
            {
                _itemList.Add(CardGangster.CreateGangsterCard(data.id));
            }
        }
    }

    private int GetTag(int index)
    {
        if (_data.specialTags != null && index < _data.specialTags.Length)
        {
            // Tags must be integer strings, because int.Parse throws on anything else.
            return int.Parse(_data.specialTags[index]); 
        }

        return -1;
    }


    private bool CheckCardByRarity(int rarity)
    {
        foreach (var item in _itemList)
        {
            if (item.data.rarity == rarity)
            {
                return true;
            }
        }

        return false;
    }

    private void InitScrollListGangsters()
    {
        scrollList.FreeItems();
        scrollList.Init(_itemList.Count);
        scrollList.ScrollToItemIndexInstantly(0);
        scrollList.CenterItems();
    }

    void EventFill(IUIObject container, int index)
    {
        var cardView = container.gameObject.GetComponent<CardGangsterViewLite>();
        cardView.SetData(_itemList[index], GetTag(_itemList[index].data.rarity - 1));
    }

    void EventFree(IUIObject container, int index)
    {
        var cardView = container.gameObject.GetComponent<CardGangsterViewLite>();
        cardView.ReleaseData();
    }
}
