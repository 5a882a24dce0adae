/// <summary>
/// Modal window that reports itself as a background, so the base Back-key handler leaves it open.
/// </summary>
public class WindowBackground : WindowModal
{
    public override bool IsBackground()
    {
        return true;
    }
}
