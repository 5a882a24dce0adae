/*
 * Modal that turns on the wait indicator and input blocking when it starts, turns them off on
 * close, and consumes the back key.
 */
using UnityEngine;

public class PopupBlock : WindowModal
{
	public bool _disableUI = true;

	public void SetData(bool disableUI)
	{
		_disableUI = disableUI;
	}

	public void Start()
	{
		WindowManager.instance.ShowWaitIndicatorAndBlockInput(_disableUI);
	}

	public override void OnCloseWindow()
	{
		WindowManager.instance.ShowWaitIndicatorAndBlockInput(disableBlockingInput: false);
	}

	public override bool HandleBackKey()
	{
		return true;
	}
}
