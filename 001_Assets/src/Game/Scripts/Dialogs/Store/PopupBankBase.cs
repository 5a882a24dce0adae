/*
 * Watches network reachability while a bank popup is open and shows a single warning when the
 * internet is unavailable, closing the popup once the warning is confirmed. A purchase between
 * StartBuy and EndBuy suppresses the warning, and EndBuy shows it if the connection dropped in the
 * meantime.
 */
using UnityEngine;

public class PopupBankBase : PopupStoreBase
{
	private bool _buyingMode;
	private bool _internetDisabled;
	private bool _showDialog;
	private bool _oldInternetDisabled;

	protected void InitBankElements()
	{
		_buyingMode = false;
		_internetDisabled = false;
		_oldInternetDisabled = true;
		_showDialog = false;
	}

	private void Update()
	{
		UpdateTapJoy ();
		if (!_buyingMode)
		{
			// Reachability is polled every frame by reusing the resume handler.
			OnApplicationPause(false);
			if (_oldInternetDisabled != _internetDisabled)
			{
				_oldInternetDisabled = _internetDisabled;
			}
		}
	}

	private void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			_internetDisabled = Application.internetReachability == NetworkReachability.NotReachable;
			if (_internetDisabled && !_buyingMode)
			{
				ShowInternetDisabled();
			}
		}
	}

	public void StartBuy()
	{
		_buyingMode = true;
		// Amazon builds do not block activity during a purchase.
		if (!AJavaTools.Properties.IsBuildAmazon())
		{
			Dialogs.SetBlockActivity(true);
		}
	}

	public void EndBuy()
	{
		_buyingMode = false;
		Dialogs.SetBlockActivity(false);
		if (_internetDisabled)
		{
			ShowInternetDisabled();
		}
	}

	private void ShowInternetDisabled()
	{
		// The flag keeps a single warning open until its OK button closes the window.
		if (_showDialog)
		{
			return;
		}
		_showDialog = true;
		GameObject shownPopup = WindowManager.instance.GetShownSimplePopup();
		if (shownPopup != null)
		{
			WindowManager.instance.CloseCurWindow();
		}
		string text = Zenmetor.Localization.Strings.GetString("IDS_TEXTS_INTERNET_DISABLED_ON_RESUME");
		WindowManager.instance.ShowSimplePopup().Init(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_WARNING"), text, Zenmetor.Localization.Strings.GetString("IDS_TEXTS_BTN_OK"), delegate
		{
			Close();
			_showDialog = false;
		});
	}

	public override void OnCloseWindow()
	{
		base.OnCloseWindow();
	}
}
