// Stand-in for EZ GUI's POINTER_INFO (EZ GUI): one pointer event as the host delivers it.
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		NO_CHANGE,
		PRESS,
		RELEASE,
		TAP,
		MOVE_OFF,
		RELEASE_OFF,
		DRAG
	}

	public int id;
	public INPUT_EVENT evt;
	public bool isTap;
	public Vector3 devicePos;
	public Vector3 inputDelta;
	public IUIObject targetObj;
	public RaycastHit hitInfo;
}
