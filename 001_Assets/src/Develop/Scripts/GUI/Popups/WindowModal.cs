/*
 * Window at the origin whose reported size covers the full screen, with a thin 0.01 depth.
 */
using UnityEngine;

public class WindowModal : WindowBase
{   
    public override Vector3 GetPosition()
    {
        return Vector3.zero;
    }

    public override Vector3 GetSize()
    {
        return new Vector3(Utils.GetFullscreenWidth(), Utils.GetFullscreenHeight(), 0.01f);
    }
}
