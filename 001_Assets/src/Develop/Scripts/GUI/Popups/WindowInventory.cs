/*
 * Window at the origin whose reported size spans the UI camera, with a thin 0.01 depth.
 */
using UnityEngine;

public class WindowInventory : WindowBase
{
    public override Vector3 GetPosition()
    {
        return Vector3.zero;
    }

    public override Vector3 GetSize()
    {
        return new Vector3(Utils.GetUICameraWidth(), Utils.GetUICameraHeight(), 0.01f);
    }
}
