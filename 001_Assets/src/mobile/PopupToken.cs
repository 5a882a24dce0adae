/*
 * Modal form where the player types an existing account token. The start button passes the text to
 * the login manager's LogInWithTokenEntered and closes the window. The close button raises
 * popupTokenClosed before closing. Focusing the field clears its text and hides any error. The
 * form only accepts input after Start has put it into SHOWING_FORM.
 */
using System;
using UnityEngine;
using Zenmetor.GameSpy;

public class PopupToken : WindowModal
{
	public SpriteText title;
	public SpriteText infoFrame;
	public SpriteText enterLabel;
    public SpriteText warningLabel;
	public GameObject gameSpyObjectPrefab;
	public GameObject ui;
	public SlicedButtonView buttonStart;
	public SpriteText errorLabel;
    public UITextField textInputField;
    public SlicedButtonView buttonClose;
	/// <summary>
	/// Real time at which a blocking load began; 0 means no timing is running.
	/// </summary>
	private float _blockingLoadingStart = 0.0f;

	private enum AuthState
	{
		HIDDEN,
		SHOWING_FORM,
	}
	/// <summary>
	/// Stays HIDDEN, the default, until Start runs, and OnTokenEntered ignores presses in that
	/// state.
	/// </summary>
	private AuthState _currentState;

	public Action popupTokenClosed;

	private void Awake()
	{
		Setup();
        textInputField.AddFocusDelegate((UITextField field) =>
        {
            field.Text = string.Empty;
            HideErrorMessage();
        });
        buttonClose.SetAction(OnClose);
	}

	public void ShowPopupNoError()
	{
		ShowNoUserUI();
		HideErrorMessage();
	}

    public void ShowPopupWithError(string errorMsg)
    {
	    ShowNoUserUI();
	    ShowErrorMessage(errorMsg);
    }

	private void ShowNoUserUI()
	{
        // Reactivates the whole popup and its input UI and turns off the wait indicator before the
        // form is cleared.
        this.gameObject.SetActiveRecursively(true);
		DisableLoading();
        infoFrame.Hide(false);
        enterLabel.Text = Zenmetor.Localization.Strings.GetString("IDS_TEXTS_ENTER_TOKEN");
        textInputField.Text = string.Empty;
	}

	private void HideUI()
	{
        Close();
	}

	private void ShowErrorMessage(string message)
	{
		errorLabel.Text = message;
		errorLabel.Hide(false);
	}

	private void HideErrorMessage()
	{
		errorLabel.Hide(true);
	}

	private void DisableLoading()
	{
		ui.gameObject.SetActiveRecursively(true);
		WindowManager.instance.ShowWaitIndicator(false);
	}

	/// <summary>
	/// Hides the form and shows the global wait indicator; DisableLoading reverses both.
	/// </summary>
	private void ShowLoading()
	{
		ui.gameObject.SetActiveRecursively(false);
		WindowManager.instance.ShowWaitIndicator(true);
		HideErrorMessage();
	}

	private void Start()
	{
		_currentState = AuthState.SHOWING_FORM;
		ResetLoginInfo();
	}

	private void Setup()
	{
		buttonStart.SetAction(OnTokenEntered);
	}

	private void OnTokenEntered()
	{
		if (_currentState == AuthState.SHOWING_FORM)
		{
            // The text is passed as typed; LogInWithTokenEntered upper-cases it and derives the
            // password from it.
            GameSpyObject.Instance.LoginManager.LogInWithTokenEntered(textInputField.Text);
            Close();
		}
	}

	private void ResetLoginInfo()
	{
        textInputField.Text = string.Empty;
	}

	private void Update()
	{
		
	}

	private void BlockingLoadingStarted()
	{
		// Only the first start is recorded, so nested starts keep the earliest time.
		if( _blockingLoadingStart == 0 )
		{
			_blockingLoadingStart = Time.realtimeSinceStartup;
		}
	}

	private void BlockingLoadingStopped( bool report )
	{
		// Reports the elapsed seconds only when asked to and a start was recorded; the timer is
		// cleared either way.
		if( report && _blockingLoadingStart != 0 )
		{
			GameAnalytics.BlockingLoadingScreenDuration( "NAME_CHANGE_LOADING", 
				Time.realtimeSinceStartup - _blockingLoadingStart, GameManager.instance.profile.level );
		}
		
		_blockingLoadingStart = 0;
	}

    private void OnClose()
    {
        if (popupTokenClosed != null)
            popupTokenClosed();
        Close();
    }
}
