public class PageListItemContainer : UIListItemContainer
{
	public int itemIndex = -1;
}
