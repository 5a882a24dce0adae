using System;
using UnityEngine;

public class StatusBar : MonoHelper
{
	public SlicedButtonView buttonBank;
	public SlicedButtonView buttonBack;
	public SlicedButtonView buttonCancel;
	public SlicedButtonView buttonGoogle;
	public SlicedButtonView buttonController;
	public SlicedButtonView buttonAchievement;
	public SlicedButtonView buttonLeaderboard;
	public GameObject pvtPGSPanel;
	public UIButton buttonBlock;
	public SpriteText textMoneySoft;
	public SpriteText textMoneyHard;
	public SpriteText textEnergy;

	public Action actionBank;
	public Action actionBack;
	public Action actionGoogle;
	public Action actionController;
	public Action actionAchievement;
	public Action actionLeaderboard;

	private bool _backVisible = false;
	private bool _cancelVisible = false;

	private void Awake()
	{
		buttonBank.SetAction(() => Call(actionBank));
		buttonBack.SetAction(() => Call(actionBack));
		buttonCancel.SetAction(OnCancel);
		buttonGoogle.SetAction(() => Call(actionGoogle));
		buttonController.SetAction(() => Call(actionController));
		buttonAchievement.SetAction(() => Call(actionAchievement));
		buttonLeaderboard.SetAction(() => Call(actionLeaderboard));
	}

	private void Start()
	{
		TogglePGSPanel(false);
		UpdateGoogleButton();
		UpdateButtonBack();
	}

	private void Update()
	{
		PlayerProfile profile = GameManager.instance.profile;
		Money money = profile.money.ToMoney();
		textMoneySoft.Text = money.ToIconStringSC();
		textMoneyHard.Text = money.ToIconStringHC();
		textEnergy.Text = string.Format("{0}/{1}", profile.energy.value, profile.maxPower);
	}

	private static void Call(Action action)
	{
		if (action != null)
		{
			action();
		}
	}

	private void OnCancel()
	{
		GameObject window = WindowManager.instance.GetCurWindow();
		if (window != null)
		{
			window.SendMessage("OnButtonCancel", SendMessageOptions.DontRequireReceiver);
		}
		ShowCancelButton(false);
	}

	public void SetButtonBackVisibility(bool visible)
	{
		_backVisible = visible;
		buttonBack.SetVisible(_backVisible && !_cancelVisible);
	}

	public void UpdateButtonBack()
	{
		SetButtonBackVisibility(WindowManager.instance.OpenedWindowCount() > 0 || !GameManager.instance.IsCurrentMapGlobal());
	}

	public void ShowCancelButton(bool visible)
	{
		_cancelVisible = visible;
		buttonCancel.SetVisible(visible);
		SetButtonBackVisibility(_backVisible);
	}

	public void EnableBlock(bool enable)
	{
		buttonBlock.gameObject.SetActiveRecursively(enable);
	}

	public void TogglePGSPanel(bool visible)
	{
		pvtPGSPanel.SetActiveRecursively(visible);
	}

	public void UpdateGoogleButton()
	{
		bool amazon = AJavaTools.Properties.IsBuildAmazon();
		bool signedIn = amazon || Zenmetor.Plugins.ASocial.PlayGameServices.IsSignedIn;
		buttonGoogle.SetVisible(!signedIn && Zenmetor.Plugins.ASocial.PlayGameServices.IsPlayServicesSupportedOnDevice());
		buttonController.SetVisible(signedIn);
		if (!signedIn)
		{
			TogglePGSPanel(false);
		}
	}
}
