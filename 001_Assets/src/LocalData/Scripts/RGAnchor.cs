/*
 * Moves an object horizontally so its distance from the chosen screen edge matches what it had at
 * the base UI width.
 */
using UnityEngine;

public class RGAnchor : MonoBehaviour
{
	public enum ANCHOR
	{
		NEAREST,
		LEFT,
		RIGHT
	}
	public ANCHOR anchor;
	

	private void Awake()
	{
		Vector3 pos = transform.position;
		// NEAREST keeps the side the object already sits on; LEFT and RIGHT force the side.
		float sign = anchor == ANCHOR.NEAREST ? Mathf.Sign(pos.x) : (anchor == ANCHOR.LEFT ? -1 : 1);
		// With base width 960, camera width 1136 and x = -400, the object is 80 from its edge, so
		// the new x is -(568 - 80) = -488.
		pos.x = sign * (Utils.GetUICameraWidth() * 0.5f - (Utils.GetUIBaseCameraWidth() * 0.5f - Mathf.Abs(pos.x)));
		transform.position = pos;
	}
}
