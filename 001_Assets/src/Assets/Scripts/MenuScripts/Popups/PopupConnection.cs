/*
 * Runs the startup connection screen: the window manager calls SetData, which loads the first
 * loading-screen background and shows the tap prompt. SetData then hooks this popup's handlers to
 * the login manager and starts it. Tapping the background shows the connecting state and asks the
 * login manager to create a new user. The login button leads to Play Games sign-in or to the token
 * popup. _blockingLoadingStart times the blocking wait, and only OnDone reports that time. SetData
 * depends on the shared service object, which Awake creates when the scene has no object with the
 * prefab's name.
 */
using UnityEngine;
using System.Text;
using Zenmetor.Localization;
using Zenmetor.Plugins.ASocial;

public class PopupConnection : WindowBase
{
	public SpriteText textLoading;
	public SimpleSprite imageBG;
	public SlicedButtonView buttonLogin;
	public Transform pvtWaitIndicator;
	public UIButton buttonTap;
	Texture2D _texBackground;
	public GameObject gameSpyObjectPrefab;
	public LoadingScreenInfo[] loadingScreens;
	float _blockingLoadingStart;
	public bool LargeWidth;
	SlicedButtonView buttonGoogle;
	SpriteText buttonLoginText;

	void Awake ()
	{
		buttonLogin.SetAction (OnLogin);

		GameObject popupBlackScreen = GameManager.instance.InstantiateBlackScreen ();
		Vector3 position = transform.position;
		// The black screen keeps this popup's x and y, but its z is set one unit past the window
		// manager's minimum range.
		position.z = WindowManager.instance.WindowMinRange () + 1f;
		popupBlackScreen.transform.position = position;

		buttonGoogle = null;
		buttonLoginText = buttonLogin.GetComponentInChildren<SpriteText>();

		// The copy is renamed because Unity appends "(Clone)" to instantiated objects. Without the
		// rename, a later Find by the prefab name would miss it and a second copy would be
		// created.
		if (!GameObject.Find (gameSpyObjectPrefab.name)) {
			GameObject gameSpyObject = (GameObject)Instantiate (gameSpyObjectPrefab);
			gameSpyObject.name = gameSpyObjectPrefab.name;
		}
	}

	void ShowWaitIndicator (bool show)
	{
		WindowManager.instance.ShowWaitIndicatorAndBlockInput (show, pvtWaitIndicator.position);
	}

	public override void SetData ()
	{
		// Only the first entry is used, so the array needs at least one element.
		LoadingScreenInfo loadingScreen = loadingScreens [0];
		_texBackground = Resources.Load ("LoadingScreens/" + loadingScreen.name) as Texture2D;
		Utils.SetTextureToSprite (imageBG, _texBackground);
		loadingScreen.SetImageSize (imageBG, LargeWidth);
		// The tap button is sized to the whole background, so a tap anywhere on the image counts.
		buttonTap.SetSize (imageBG.width, imageBG.height);
		buttonTap.SetInputDelegate(OnTapPressed);
	
		ShowTapScreen ();

		// The callbacks are assigned before Start so that any event raised while the manager
		// starts already reaches this popup.
		GameSpyObject.Instance.LoginManager.ShowConnecting = ShowConnection;
		GameSpyObject.Instance.LoginManager.LoggingInDone = OnDone;
		GameSpyObject.Instance.LoginManager.ShowTokenInputError = ShowLoginScreen;
		GameSpyObject.Instance.LoginManager.Start();
	}

	void OnLogin()
	{
		if (PlayGameServices.IsPlayServicesSupportedOnDevice ()) {
			GameSpyObject.Instance.LoginManager.LogInWithGooglePlus (null);
		} else {
			ShowLoginScreen (null);
		}
	}

	void ShowLoginScreen(string errormsg)
	{
		PopupToken popup = WindowManager.instance.ShowWindow<PopupToken>("PopupToken");
		if (!string.IsNullOrEmpty (errormsg)) {
			popup.ShowPopupWithError (errormsg);
		} else {
			popup.ShowPopupNoError();
		}
		popup.popupTokenClosed = ShowTapScreen;
		ShowBlank ();
	}

	void OnTapPressed (ref POINTER_INFO ptr)
	{
		// Only TAP events act; every other pointer event is ignored.
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			ShowConnection ();
			GameSpyObject.Instance.LoginManager.CreateNewUser();
		}
	}

	void ShowConnection ()
	{
		textLoading.Text = Zenmetor.Localization.Strings.GetString ("IDS_TEXTS_CONNECTING_IN_PROGRESS");
		textLoading.renderer.material.color = Color.white;
		textLoading.transform.localScale = Vector3.one;
		textLoading.animation.Stop ();
		ShowWaitIndicator (true);
		// Both login buttons are hidden while connecting, so no second login can start during the
		// wait.
		buttonLogin.gameObject.SetActiveRecursively (false);
		if (buttonGoogle != null) {
			buttonGoogle.gameObject.SetActiveRecursively (false);
		}

		BlockingLoadingStarted ();
	}

	void ShowTapScreen ()
	{
		textLoading.Text = Strings.GetString ("IDS_TEXTS_LOADING_SCREEN_TAP_TO_CONTINUE");
		textLoading.animation.Play ();

		if (PlayGameServices.IsPlayServicesSupportedOnDevice ()) {
			string res = "android/pgs_signin/ButtonGoogle_";
			if (Strings.Locale == "th") { // fix for Google plus button language mapping for thai
				res = res + "en";
			} else {
				res = res + Strings.Locale;
			}
			buttonGoogle = ((GameObject)Resources.Load(res)).GetComponent<SlicedButtonView>();
			buttonGoogle = (SlicedButtonView)Instantiate(buttonGoogle);
			
			buttonGoogle.transform.parent = (transform.parent);
			// The sign-in button goes 13 units right of the login button, then the login button
			// moves 23 units left of it. For example, a login button at x=0 puts the sign-in
			// button at 13 and moves the login button to -10.
			buttonGoogle.transform.position = new Vector3 (buttonLogin.transform.position.x+13.0f, buttonLogin.transform.position.y, buttonLogin.transform.position.z);
			buttonGoogle.SetAction (OnLogin);
			
			buttonLogin.transform.position = new Vector3 (buttonGoogle.transform.position.x-23.0f, buttonGoogle.transform.position.y, buttonGoogle.transform.position.z);
			
			// The login button itself is deactivated, but its label is switched back on.
			buttonLogin.gameObject.SetActiveRecursively (false);
			if (buttonLoginText != null) {
				// text still allowed, just disable the button 
				buttonLoginText.gameObject.SetActiveRecursively(true);
			}
		} else {
			buttonLogin.gameObject.SetActiveRecursively (true);
		}

		ShowWaitIndicator (false);
		// Passing false drops the timer without reporting, because returning to the tap screen
		// ends the wait unfinished.
		BlockingLoadingStopped (false);
	}

	void ShowBlank ()
	{
		textLoading.Text = string.Empty;
		buttonLogin.gameObject.SetActiveRecursively (false);
		if (buttonGoogle != null) {
			buttonGoogle.gameObject.SetActiveRecursively (false);
		}

		ShowWaitIndicator (false);
		BlockingLoadingStopped (false);
	}

	void OnDone()
	{
		GameObject go = GameObject.Find ("IntroBlackScreen(Clone)");
		if (go) {
			Destroy (go);
		}

		ShowWaitIndicator (false);
		// This is the only caller that passes true, so only a completed login reports the
		// INITIAL_LOADING duration.
		BlockingLoadingStopped (true);
	}

	void BlockingLoadingStarted ()
	{
		// Zero means no measurement is running, so repeated starts keep the earliest timestamp.
		if (_blockingLoadingStart == 0.0f) {
			_blockingLoadingStart = Time.realtimeSinceStartup;
		}
	}

	void BlockingLoadingStopped (bool report)
	{
		if (report && (_blockingLoadingStart != 0.0f)) {
			GameAnalytics.BlockingLoadingScreenDuration ("INITIAL_LOADING", Time.realtimeSinceStartup - _blockingLoadingStart, GameManager.instance.profile.level);
		}
		
		// The timer is cleared whether or not it was reported, so the next start begins a fresh
		// measurement.
		_blockingLoadingStart = 0.0f;	
	}

	public override bool HandleBackKey ()
	{
		// The label animation plays only in the tap screen state (ShowConnection stops it). The
		// exit prompt therefore appears only there, but the key always counts as handled.
		if (textLoading.animation.isPlaying) {
			AJavaTools.UI.ShowExitPrompt(string.Empty, string.Empty);
		}

		return true;
	}
}
