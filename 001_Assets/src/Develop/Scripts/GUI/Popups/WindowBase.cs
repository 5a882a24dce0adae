/*
 * Base for every window. It has virtual data, preload and open/close hooks with empty defaults,
 * reports zero position and size, and Close asks WindowManager to close this object. The default
 * Back handler closes any window that is not a background and returns whether it handled the key.
 */
using UnityEngine;

public class WindowBase : MonoHelper
{   
    public virtual Vector3 GetPosition()
    {
        return Vector3.zero;
    }

    public virtual Vector3 GetSize()
    {
        return Vector3.zero;
    }

    public virtual void SetData()
    {
    }

    public virtual void ReleaseData()
    {
    }

    public virtual void Preload()
    {
    }

    public virtual void OnOpenWindow()
    {   
    }

    public virtual void OnCloseWindow()
    {
    }

    public void Close()
    {
        WindowManager.instance.CloseWindow(gameObject);
    }

    public virtual bool IsBackground()
    {
        return false;
    }

    public virtual bool HandleBackKey()
    {
        if (IsBackground() == false)
        {
            Close();
            return true;
        }
        return false;
    }
}
