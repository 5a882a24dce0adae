/*
 * Serializable helper that drives a CompositeProgressBar from a drag area and plus and minus
 * buttons. Its owner must call Start to hook the input delegates. Input maps to a fraction from 0
 * to 1 that is shown on the bar and passed to changeValueDelegate. SetValue updates only the bar,
 * without notifying.
 */
using System;
using UnityEngine;

[Serializable]
public class SlideBar
{
	public CompositeProgressBar bar;
	public UIButton slideRect;
	public UIButton plusButton;
	public UIButton minusButton;
	public ChangeValueDelegate changeValueDelegate;
	
	public float incPart = 0.1f;

	public void Start()
	{
		if (slideRect)
		{
			slideRect.SetInputDelegate(OnInput);
		}
		if (plusButton)
		{
			plusButton.SetInputDelegate(OnPlus);
		}
		if (minusButton)
		{
			minusButton.SetInputDelegate(OnMinus);
		}
	}

	public void SetValue(float part)
	{
		part = Mathf.Clamp(part, 0, 1);
		bar.Value = part;
	}

	private void InputChangeValue(float part)
	{
		part = Mathf.Clamp(part, 0, 1);
		SetValue(part);
		if (changeValueDelegate != null)
		{
			changeValueDelegate(part);
		}
	}

	private void OnInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG || ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS || ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (ptr.hitInfo.collider == slideRect.collider)
			{
				// Maps the hit point to a fraction, assuming the slide area is centered on the
				// bar. With maxWidth 200, a hit 50 right of center gives (50 + 100) / 200 = 0.75.
				InputChangeValue((ptr.hitInfo.point.x - slideRect.transform.position.x + bar.maxWidth / 2) / bar.maxWidth);
			}
		}
	}
	
	private void OnPlus(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
		{
			// The result may leave the 0 to 1 range; InputChangeValue clamps it.
			InputChangeValue(bar.Value + incPart);
		}
	}
	
	private void OnMinus(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
		{
			InputChangeValue(bar.Value - incPart);
		}
	}
}
