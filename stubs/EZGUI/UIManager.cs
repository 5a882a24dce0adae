// Stand-in for EZ GUI's UIManager (EZ GUI): routes the pointer events that the host delivers (Send, Tap) to the
// control they target and to the pointer listeners; a disabled UIManager takes no input. Draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour
{
	public float dragThreshold = 8f;
	PointerInfoDelegate mouseTouchListeners;
	static readonly List<int> detargeted = new List<int>();
	static bool pointerOnUI;

	public void AddMouseTouchPtrListener(PointerInfoDelegate del)
	{
		mouseTouchListeners += del;
	}

	public void RemoveMouseTouchPtrListener(PointerInfoDelegate del)
	{
		mouseTouchListeners -= del;
	}

	public bool DidAnyPointerHitUI()
	{
		return pointerOnUI;
	}

	public void Detarget(int id)
	{
		if (!detargeted.Contains(id))
			detargeted.Add(id);
	}

	// Host: a touch down at the fraction across the target's width (its centre: 0.5), held still for the frames
	// (EZ GUI tells the target each frame), then lifted, as a player's tap or long press. Returns whether the target took it.
	public static bool Tap(IUIObject target, float across = 0.5f, int heldFrames = 0)
	{
		if (target == null)
			return false;
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.targetObj = target;
		ptr.isTap = true;
		SpriteRoot sprite = target as SpriteRoot;
		Camera cam = sprite != null ? sprite.renderCamera : UICamera();
		Vector3 pos = target.transform.TransformPoint(new Vector3(sprite != null ? (across - 0.5f) * sprite.width : 0f, 0f, 0f));
		if (cam != null)
			ptr.devicePos = cam.WorldToScreenPoint(pos);
		ptr.hitInfo.point = pos;
		ptr.hitInfo.collider = target.gameObject.GetComponent<Collider>();
		ptr.evt = POINTER_INFO.INPUT_EVENT.PRESS;
		if (!Send(ptr))
			return false;
		ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
		for (int i = 0; i < heldFrames; i++)
		{
			EngineHost.Frame();
			Send(ptr);
		}
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		return Send(ptr) || heldFrames > 0;
	}

	// Host: one pointer event; goes to ptr.targetObj (if live and not detargeted) and to every pointer listener.
	// Returns whether the target took it (live, enabled, shown). Exceptions are reported as the engine reports them.
	public static bool Send(POINTER_INFO ptr)
	{
		List<UIManager> managers = new List<UIManager>();
		bool any = false;
		foreach (Object o in FindObjectsOfType(typeof(UIManager)))
		{
			any = true;
			UIManager m = (UIManager)o;
			if (m.enabled)
				managers.Add(m);
		}
		if (any && managers.Count == 0)
			return false;
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
			detargeted.Remove(ptr.id);
		IUIObject target = ptr.targetObj;
		bool delivered = target != null && !detargeted.Contains(ptr.id) && IsLive(target);
		AutoSpriteControlBase control = target as AutoSpriteControlBase;
		bool taken = delivered && (control == null || control.TakesInput);
		pointerOnUI = target != null;
		try
		{
			if (delivered)
				target.OnInput(ref ptr);
			foreach (UIManager m in managers)
				if (m.mouseTouchListeners != null)
					m.mouseTouchListeners(ptr);
		}
		catch (System.Exception e)
		{
			EngineHost.Report(e);
		}
		return taken;
	}

	static bool IsLive(IUIObject target)
	{
		GameObject go = target.gameObject;
		return go != null && go.ActiveInHierarchy;
	}

	internal static Camera UICamera()
	{
		foreach (Object o in FindObjectsOfType(typeof(UIManager)))
		{
			Camera cam = ((UIManager)o).GetComponent<Camera>();
			if (cam != null)
				return cam;
		}
		return Camera.main;
	}

	internal static void CallMethod(MonoBehaviour script, string method)
	{
		if (script != null && !string.IsNullOrEmpty(method))
			EngineHost.Call(script, method, null, false);
	}
}
