/*
 * At start, scales the sibling UIManager's drag threshold by screen DPI relative to baseDPI.
 */
using UnityEngine;

public class ThresholdScreenFitter : MonoBehaviour
{
	public float baseDPI = 160f;

	private void Start() 
	{
		UIManager UIManager = GetComponent<UIManager>();
		
		float dPI = Screen.dpi;
		// Screen.dpi is 0 when unknown, and the threshold is then left unchanged. At 320 dpi with
		// the default base of 160, the threshold doubles.
		if (UIManager != null && dPI > 0f)
		{
			UIManager.dragThreshold = (UIManager.dragThreshold * dPI / baseDPI);
		}
	}
}
