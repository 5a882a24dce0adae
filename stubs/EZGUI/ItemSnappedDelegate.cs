// Stand-in for EZ GUI's ItemSnappedDelegate (EZ GUI): a UIScrollList snapped to an item.
public delegate void ItemSnappedDelegate(IUIListObject item);
