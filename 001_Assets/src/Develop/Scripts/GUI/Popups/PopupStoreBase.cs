/*
 * Store popup base derived from WindowBackground, so the base Back handler does not close it. Its
 * constructor and helper method are empty.
 */
using UnityEngine;

public class PopupStoreBase : WindowBackground
{   
    public PopupStoreBase()
    {
    }


    protected void UpdateTapJoy()
    {
        
    }

}
