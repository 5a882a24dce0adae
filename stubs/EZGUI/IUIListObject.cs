// Stand-in for EZ GUI's IUIListObject (EZ GUI): an item of a UIScrollList.
public interface IUIListObject : IUIObject
{
	string Text { get; }
}
