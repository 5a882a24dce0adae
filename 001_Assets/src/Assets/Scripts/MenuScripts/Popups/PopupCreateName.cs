/*
 * Drives a modal where the player picks a unique name, using _currentState as a small state
 * machine. Start opens the form. Confirming runs local validation; a valid name queues a nickname
 * search and switches to CHECK_NAME_UNIQUENESS. Update polls the search each frame. On a clash,
 * the form returns with a suggested name plus random digits. With no clash, SetNewName saves the
 * name and moves to SAVING_NEW_NAME. Update then waits until the shared save counter passes the
 * snapshot taken before saving, and calls Finish. Finish closes the modal and shows a success
 * popup carrying the action given to InitAction.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using Zenmetor.Localization;
using Zenmetor.Plugins.ASocial;

public class PopupCreateName : WindowModal
{
	/// <summary>
	/// NETWORK_ERROR and IDLE match neither branch in Update, so polling stops in those states.
	/// </summary>
	enum AuthState {
		IDLE,
		SHOWING_FORM,
		CHECK_NAME_UNIQUENESS,
		SAVING_NEW_NAME,
		NETWORK_ERROR
	};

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

	bool _creatingInProgress;
	string _nickName;
	System.Random _random;
	Zenmetor.GameSpy.GameSpy _gameSpy;
	GameSpyObject.QueuedRequest _writeQR;
	GameSpyObject.QueuedRequest _findUserByNickQR;
	float _blockingLoadingStart;
	/// <summary>
	/// The first name that clashed is kept as the base for suggestions across retries, so digits
	/// are added to the original name instead of piling onto an earlier suggestion.
	/// </summary>
	string _nameUserOriginallyWanted;
	/// <summary>
	/// This snapshot of the shared save counter lets Update detect when the save started by
	/// SetNewName has finished.
	/// </summary>
	int _saveCounter;
	AuthState _currentState;
	Action _onDoneAction;

	void Awake ()
	{
		Setup();
		_creatingInProgress = false;
		_gameSpy = GameSpyObject.GameSpy;
		_random = new System.Random();
	
		if (!GameObject.Find (gameSpyObjectPrefab.name)) {
			GameObject gameSpyObject = (GameObject)Instantiate (gameSpyObjectPrefab);
			gameSpyObject.name = gameSpyObjectPrefab.name;
		}


		// Focusing the field clears it and hides any old error, so the user always types into an
		// empty field.
		textInputField.AddFocusDelegate(delegate(UITextField field) { field.Text = string.Empty; HideErrorMessage();});

		_blockingLoadingStart = 0.0f;
		_nameUserOriginallyWanted = null;
		_saveCounter = 0;

		buttonClose.SetAction (Close);
		_currentState = AuthState.IDLE;
		textInputField.maxLength = GameManager.instance.multiplayerConsts.PLAYER_NAME_MAX_LENGTH;
	}

	public void InitAction(Action act)
	{
		_onDoneAction = act;
	}

	void ShowNoUserUI()
	{
		DisableLoading();
		infoFrame.Hide (false);
		textInputField.Text = string.Empty;
		
		if (PlayGameServices.IsSignedIn) {
			string display = PlayGameServices.GetDisplayName ();
			// if name in the form "x y", then in reality it is just "x"
			if (display.Contains (" ")) {
				display = display.Substring (0, display.IndexOf (" "));
			}

			textInputField.Text = display;
		}
		warningLabel.Hide (false);
		BlockingLoadingStopped (true);
	}

	void ShowErrorMessage(string id, params object[] args)
	{
		// The localized string is a format pattern. For example, the too-short message is filled
		// with the minimum length.
		errorLabel.Text = string.Format(Strings.GetString (id), args);
		errorLabel.Hide (false);
	}
	
	void HideErrorMessage()
	{
		errorLabel.Hide (true);
	}

	void DisableLoading()
	{
		ui.gameObject.SetActiveRecursively(true);
		WindowManager.instance.ShowWaitIndicatorAndBlockInput(false);
	}
	
	void ShowLoading()
	{
		ui.gameObject.SetActiveRecursively(false);
		WindowManager.instance.ShowWaitIndicatorAndBlockInput(true);
		HideErrorMessage();
	}

	void Start ()
	{
		// The confirm button acts only in SHOWING_FORM, so presses during the check or the save
		// are ignored.
		_currentState = AuthState.SHOWING_FORM;
		ResetLoginInfo();
		ShowNoUserUI ();
		errorLabel.Hide (true);
	}

	void Setup()
	{
		buttonStart.SetAction (OnConfirmUserCreateClaim);
		buttonStart.SetContentText (Strings.GetString ("IDS_TEXTS_START_GAME"));
	}
	
	void OnConfirmUserCreateClaim ()
	{
		if (_currentState == AuthState.SHOWING_FORM) {
			string userEnteredName = textInputField.Text;
			if (!_creatingInProgress) {
				ValidateUserName (userEnteredName);
			} 
		}
	}
	
	private void ResetLoginInfo ()
	{
		_nickName = null;
		textInputField.Text = string.Empty;
	}

	private void ValidateUserName (string nameEntered)
	{
		bool validated = false;
		// The name is uppercased first, so every later comparison is case-insensitive and the
		// stored nickname is uppercase.
		nameEntered = nameEntered.ToUpper ();
		
		if ((nameEntered == null) || (nameEntered.Length < GameManager.instance.multiplayerConsts.PLAYER_NAME_MIN_LENGTH)) {
			ShowErrorMessage ("IDS_TEXTS_NAME_TOO_SHORT", GameManager.instance.multiplayerConsts.PLAYER_NAME_MIN_LENGTH);
			ResetLoginInfo ();
		} else if (nameEntered.Length > GameManager.instance.multiplayerConsts.PLAYER_NAME_MAX_LENGTH) {
			ShowErrorMessage ("IDS_TEXTS_NAME_TOO_LONG", GameManager.instance.multiplayerConsts.PLAYER_NAME_MAX_LENGTH);
			ResetLoginInfo ();
		} else if (!Regex.IsMatch (nameEntered, @"^[a-zA-Z0-9]+$")) {
			ShowErrorMessage ("IDS_TEXTS_NAME_INVALID");
			ResetLoginInfo ();
		} else if (Char.IsNumber (nameEntered.ToCharArray () [0])) {
			ShowErrorMessage ("IDS_TEXTS_NAME_INVALID");
			ResetLoginInfo ();
		} else {
			// check for reserved names
			// split the user name entered by space
			// see if any reserved word
			// show error message
			
			bool containsRestrictedNames = false;

			// Restricted parts match anywhere inside the name: a part "ABC" rejects "XABCY".
			for (int i=0; i<GameManager.instance.multiplayerConsts.RESTRICTED_NAME_PARTS.Length; ++i) {
				if (nameEntered.Normalize ().Contains (GameManager.instance.multiplayerConsts.RESTRICTED_NAME_PARTS[i].ToUpper().Normalize ())) {
					containsRestrictedNames = true;
					break;
				}
			}

			if (nameEntered.ToUpper().Normalize().Contains(GameManager.instance.multiplayerConsts.GUEST_NAME.ToUpper().Normalize())) {
				containsRestrictedNames = true;
			}

			if (!containsRestrictedNames) {
				// Bot names must match the whole name exactly, and they are checked only when no
				// restricted part or guest name has already matched.
				for (int i=0; i<GameManager.instance.multiplayerConsts.TUTORIAL_PVP_BOT_NAMES.Length; ++i) {
					if (nameEntered.Normalize () == GameManager.instance.multiplayerConsts.TUTORIAL_PVP_BOT_NAMES[i].ToUpper().Normalize()) {
						containsRestrictedNames = true;
						break;
					}
				}
			}

			if (containsRestrictedNames) {
				ShowErrorMessage ("IDS_TEXTS_NAME_TAKEN");
				ResetLoginInfo ();
			} else {
				// if name retries the init name + number change, set back null
				if (!string.IsNullOrEmpty(_nameUserOriginallyWanted) && !nameEntered.Contains(_nameUserOriginallyWanted)) {
					_nameUserOriginallyWanted = null;
				}

				validated = true;
			}
		}

		if (validated) {
			ShowLoading ();
			BlockingLoadingStarted ();
			_nickName = nameEntered.ToUpper ();

			CheckUserNameUniqueness ();
		}
	}

	private void CheckUserNameUniqueness ()
	{
		Helpers.LogToConsoleAndFileAsDev( "check user with nickname " + _nickName);
		// The search is capped at the configured number of users, so the clash and suggestion
		// checks below see only the users returned.
		Zenmetor.GameSpy.FindUserByNickRequest req = new Zenmetor.GameSpy.FindUserByNickRequest(
			_gameSpy, 
			"player_data_and",
			new string[] {"player_name"},
			_nickName,
			false,
			GameManager.instance.multiplayerConsts.NUM_OF_USERS_TO_CHECK_FOR_NAME_UNIQUENESS);

		// The IGNORE failure action leaves error handling to Update, which reads the request
		// status.
		_findUserByNickQR = GameSpyObject.Instance.queueRequest (req, GameSpyObject.FailureAction.IGNORE);
		
		// Put the state *AFTER* the request is queued, because the adding to queue might revert the state back when needing to flush the queue.
		_currentState = AuthState.CHECK_NAME_UNIQUENESS;

		ShowLoading ();
		BlockingLoadingStarted ();
	}
	
	
	// called after uploaded data to server
	void Finish ()
	{
		// Friend data and the event state are refreshed for the new name before the modal closes.
		// The reward text is appended only when a name-change reward exists, and _onDoneAction is
		// passed to the success popup.
		GameSpyObject.Instance.FriendsManager.Reset ();
		GameSpyObject.Instance.FriendsManager.RequestFriendListsDownload ();
		Helpers.LogToConsoleAndFileAsDev ("getting friends");
		GameManager.instance.pveEvent.Init ();
		DisableLoading ();
		BlockingLoadingStopped (true);
		Close ();
		
		// show the user created message
		string messageCreateName = Strings.GetString("IDS_TEXTS_NAME_CREATE_SUCCESS");

		if (GameSpyUtils.NameChangeRewardFound ()) {
			Money r = GameSpyUtils.GetNameChangeReward ();
			r.separator = "\n";
			string rew = r.ToIconString ();
			messageCreateName += "\n";
			messageCreateName += string.Format(Strings.GetString("IDS_TEXTS_CREATE_NAME_REWARD"), rew);
		}

		GameSpyObject.Instance.MessageManager.AddLocalTextMessage ("text_message", Strings.GetString ("IDS_TEXTS_CREATE_NAME_MESSAGE_TITLE"), Strings.GetString ("IDS_TEXTS_CREATE_NAME_MESSAGE_TEXT"));
		MenuManager.instance.menuButtons.ButtonChangeNameShow (false);
		WindowManager.instance.ShowSimplePopup ().Init (null, messageCreateName, Strings.GetString("IDS_TEXTS_BTN_OK"), _onDoneAction);
	}
	
	void Update ()
	{
		if (_currentState == AuthState.CHECK_NAME_UNIQUENESS) {
			// Update keeps polling each frame until the queued request is finished.
			if (_findUserByNickQR.finished) {
				Zenmetor.GameSpy.FindUserByNickRequest req = (Zenmetor.GameSpy.FindUserByNickRequest)_findUserByNickQR.request;	
				if (req.status == Zenmetor.GameSpy.Request.RequestStatus.Failure) {
					Helpers.LogToConsoleAndFileAsDev("reading failed: " + req.failureCode);
					Helpers.LogToConsoleAndFileAsDev("details: " + req.failureDetails);
					// Show error screen
					_currentState = AuthState.NETWORK_ERROR;
					string dbg = "FindUserByNick:" + req.failureCode + " (check if unique)";
					GameManager.instance.OnNonCriticalNetworkError(ErrorCodes.Code.CREATE_USER_CHECK_NAME_UNIQUENESS_FAILURE, req.failureCode, dbg);
					DisableLoading();
					BlockingLoadingStopped (true);
					Close();
					
				} else if (req.status == Zenmetor.GameSpy.Request.RequestStatus.Success) {
					Helpers.LogToConsoleAndFileAsDev("checked uniqueness");
					UserIdentity[] users = req.UsersFound;
					
					// print users for debugging			
					if (users != null)
					{
						foreach (UserIdentity loggedInUser in users)
							Helpers.LogToConsoleAndFileAsDev("found user = " + loggedInUser.uniqueNick);					
						
						// does name equal with any found users
						bool conflict = false;
						foreach (UserIdentity loggedInUser in users)
						{
							// Returned nicknames are uppercased before comparing, so the match is
							// case-insensitive. The first clashing name becomes the suggestion
							// base.
							if (loggedInUser.uniqueNick.ToUpper() == _nickName)
							{
								conflict = true;
								if (string.IsNullOrEmpty(_nameUserOriginallyWanted)) {
									_nameUserOriginallyWanted = _nickName;
								}
								Helpers.LogToConsoleAndFileAsDev("found equals " + _nickName + " and " + loggedInUser.uniqueNick.ToUpper());
								break;
							}
						}
						
						string autoCompleteName = string.Empty;
						if (conflict)
						{
							bool autoCompleteOk = false;
					
							while (!autoCompleteOk)
							{
								string nameToAutocomplete = string.IsNullOrEmpty(_nameUserOriginallyWanted) ? _nickName : _nameUserOriginallyWanted;

								// The suggestion uses as many digits as fit within the maximum
								// length, up to the configured count. For example, max 12, base
								// "HERO" (4 characters) and count 3 give clamp(8, 0, 3) = 3
								// digits. A base already at max length gets 0 digits, so there is
								// no suggestion and the base is forgotten.
								int digitsToComplete = Mathf.Clamp(GameManager.instance.multiplayerConsts.PLAYER_NAME_MAX_LENGTH - nameToAutocomplete.Length, 0, GameManager.instance.multiplayerConsts.NUM_OF_AUTOCOMPLETE_DIGITS);
								if (digitsToComplete > 0)
								{
									autoCompleteName = nameToAutocomplete + GameSpyUtils.GenerateRandomStringNums (_random, digitsToComplete);
									bool okFound = false;
									// A suggestion is retried only when it equals one of the
									// returned nicknames; names the search did not return are not
									// checked.
									foreach (UserIdentity tempPlayer in users)
									{
										if (tempPlayer.uniqueNick.ToUpper () == autoCompleteName)
										{
											okFound = true;
											break;
										}
									}

									if (!okFound) {
										autoCompleteOk = true;
									}
								}
								else
								{
									autoCompleteName = string.Empty;
									_nameUserOriginallyWanted = null;
									break;
								}
							}
	
							_currentState = AuthState.SHOWING_FORM;
							ShowErrorMessage ("IDS_TEXTS_NAME_TAKEN");
							// Order matters here: ResetLoginInfo clears the field and ShowNoUserUI
							// may refill it with the display name. The next line then overwrites
							// it with the suggestion, which is empty if none could be made.
							ResetLoginInfo ();
							ShowNoUserUI ();
							textInputField.Text = autoCompleteName;
						}
						else
						{
							SetNewName();
						}
					}
					else
					{
						// no users returned, so no conflicts
						SetNewName();
					}
				}
			}
		} else if (_currentState == AuthState.SAVING_NEW_NAME) {
			// Once the save counter rises above the snapshot, the save started in SetNewName is
			// taken as done.
			if (GameSpyObject.Instance.SaveCounter > _saveCounter) {
				Finish ();
				// notify required systems about the name change, bc the ui is not automically updated
				if (GameManager.instance.userNameChanged != null) {
					GameManager.instance.userNameChanged ();
				}
				
				_currentState = AuthState.IDLE;
			}
		}
	}
	
	void SetNewName()
	{
		// The nickname and any reward go into the profile before SaveProgressImmediately, so this
		// save includes them.
		GameManager.instance.profile.gamespyNickname = _nickName;
		GameSpyObject.Instance.PVPDataManager.OwnRecord.user.uniqueNick = _nickName;
		// The snapshot is taken before saving, so the counter increase caused by this save can be
		// detected in Update.
		_saveCounter = GameSpyObject.Instance.SaveCounter;
		if (GameSpyUtils.NameChangeRewardFound ()) {
			GameManager.instance.profile.AddMoney(GameSpyUtils.GetNameChangeReward(), GWalletTransaction.CREDIT_NEW_PLAYER_CURRENCY, "Name change reward");
		}
		GameManager.instance.SaveProgressImmediately ();
		_currentState = AuthState.SAVING_NEW_NAME;
		GameAnalytics.CreateNewUser (_nickName);
	}
	
	public override void OnCloseWindow ()
	{
		Helpers.LogToConsoleAndFileAsDev("OnCloseWindow() popuplogin");
	}

	void BlockingLoadingStarted ()
	{
		if (_blockingLoadingStart == 0.0f) {
			_blockingLoadingStart = Time.realtimeSinceStartup;
		}
	}
	
	void BlockingLoadingStopped (bool report)
	{
		if (report && (_blockingLoadingStart != 0.0f)) {
			// This works like the connection screen's timer, but reports under NAME_CHANGE_LOADING
			// and is cleared on every call.
			GameAnalytics.BlockingLoadingScreenDuration ("NAME_CHANGE_LOADING", Time.realtimeSinceStartup - _blockingLoadingStart, GameManager.instance.profile.level);
		}
		
		_blockingLoadingStart = 0.0f;	
	}
}
