/*
 * Runs account sign-in for the game's online service as a state machine that is advanced by
 * polling. Start or one of the public entry points queues a create or login request and sets
 * _currentState. Each Update call then checks whether that queued request has finished and moves
 * to the next step. A returning user logs in with stored credentials and reads the remote save,
 * and a new user is created with generated credentials, logged in and given a fresh initial save.
 * A claimed token logs in with a password derived from the token, and every successful path waits
 * for server time and then calls Finish.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.GameSpy;

public class PopupLogin
{
    /// <summary>
    /// Set in Start by looking up the "GameManager" object, so Start must run before any Update
    /// branch, Finish or WriteInitialSave touches it.
    /// </summary>
    protected GameManager _gameManager;
    /// <summary>
    /// True from the moment a creation request is queued until Update handles its result;
    /// registerUserInGameSpy returns early while it is set, and the CREATE_USER branch of Update
    /// does nothing while it is false.
    /// </summary>
    private bool _creatingInProgress;
    public bool CreatingInProgress { get { return _creatingInProgress; } }
    /// <summary>
    /// Credentials of the current attempt; Finish and the save-reading branch copy them into the
    /// profile only when both are non-empty.
    /// </summary>
    private string _login;
    private string _password;
    private string _nickName;
    private System.Random _random;

    private GameSpy _gameSpy;
    
    /// <summary>
    /// Handles to the queued create, login, read and write requests; Update polls whichever one
    /// matches _currentState through its finished flag and request status.
    /// </summary>
    GameSpyObject.QueuedRequest _createQR, _loginQR, _readQR, _writeQR;    

    /// <summary>
    /// Optional callbacks, each null-checked before it is invoked: ShowConnecting when a login or
    /// creation starts, LoggingInDone at the end of Finish.
    /// </summary>
    public Action ShowConnecting, LoggingInDone;
    /// <summary>
    /// Receives a localized message when a token or stored login turns out not to exist.
    /// </summary>
    public Action<string> ShowTokenInputError;
 
	
    public enum AuthState
    {
        /// <summary>
        /// Default value of _currentState until Start or another entry point assigns a state;
        /// Update has no branch for it.
        /// </summary>
        IDLE,
        LOGGING_IN,
        CREATE_USER,
        LOGGING_NEW_USER, // user has been created and is about to be logged in to fetch default token from the server
        LOGGING_CLAIMED_USER, // if use pressed claim existing account, this value is set until authorization result is reached
        READING_SAVE_DATA,
        WRITING_SAVE_DATA,
        /// <summary>
        /// Update has no branch for this state, so polling stops here until a public entry point
        /// sets a new state.
        /// </summary>
        NETWORK_ERROR,
        WAIT_START_GAME,
        WAIT_GET_SERVERTIME,
        STATE_DONE,
		/// <summary>
		/// Set while the platform sign-in runs; Update has no branch for it, so the flow waits
		/// until a token login is started.
		/// </summary>
		GOOGLE_PLUS
    }
    private AuthState _currentState;

    public PopupLogin()
    {
        _creatingInProgress = false;
        // Service client shared with GameSpyObject; every request built here is bound to it.
        _gameSpy = GameSpyObject.GameSpy;
        _random = new System.Random();
        _login = null;
        _password = null;
    }

    public void Start()
    {
        _gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        _gameManager.SaveExternal = GameSpyObject.Instance.SaveExternalGameSpy;
        // A non-empty "PGS_CONFLICT" preference takes priority over stored credentials: it is used
        // as a token once and then cleared so that it is not reused on the next start.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("PGS_CONFLICT",string.Empty)))
        {
            LogInWithTokenEntered(PlayerPrefs.GetString("PGS_CONFLICT", string.Empty), true);
            PlayerPrefs.SetString("PGS_CONFLICT", string.Empty);
        }
        else
        {
            // Both login and password must be non-empty to count as registered; otherwise the
            // state is CREATE_USER without a request, so nothing happens until CreateNewUser or a
            // token login is called.
            if (_gameManager.profile.gamespyLogin != null && _gameManager.profile.gamespyLogin.Length > 0
            && _gameManager.profile.gamespyPassword != null && _gameManager.profile.gamespyPassword.Length > 0) // user has already been registered
            {
                _nickName = _gameManager.profile.gamespyNickname;
                _login = _gameManager.profile.gamespyLogin;
                _password = _gameManager.profile.gamespyPassword;

                UserLoginRequest loginRequest = new UserLoginRequest(_gameSpy, GameManager.instance.profile.gamespyLogin, GameManager.instance.profile.gamespyPassword);
                _loginQR = GameSpyObject.Instance.queueRequest(loginRequest, GameSpyObject.FailureAction.AUTO_RETRY_TNEN_RESTART);
                _currentState = AuthState.LOGGING_IN;
                if (ShowConnecting != null)
                    ShowConnecting();
            }
            else
            {
                _currentState = AuthState.CREATE_USER;
            }
        }
        
    }

    public void CreateNewUser()
    {
        _currentState = AuthState.CREATE_USER;
        // Nothing is queued if a creation is already in progress, because registerUserInGameSpy
        // returns early in that case.
        registerUserInGameSpy(generateLoginAndPassword());
    }

    /// <summary>
    /// The token is upper-cased before use and the password is derived from the upper-cased form,
    /// so "ab-cd" and "AB-CD" log in to the same account.
    /// </summary>
    public void LogInWithTokenEntered(string token, bool showConnection=true)
    {
        _login = token.ToUpper();
        _password = getPasswordFromLogin(token.ToUpper());

        UserLoginRequest loginRequest = new UserLoginRequest(_gameSpy, _login, _password);
        _loginQR = GameSpyObject.Instance.queueRequest(loginRequest, GameSpyObject.FailureAction.AUTO_RETRY_TNEN_RESTART);
        _currentState = AuthState.LOGGING_CLAIMED_USER;
        // The sign-in path passes false so that ShowConnecting is not raised a second time.
        if (!showConnection)
            return;
        if (ShowConnecting != null)
            ShowConnecting();
    }

    /// <summary>
    /// Clears the credentials both in memory and in the saved profile, then persists the change, so
    /// the next Start goes down the CREATE_USER path.
    /// </summary>
    private void ResetLoginInfo()
    {
        _login = null;
        _password = null;
        _nickName = null;
        _gameManager.profile.gamespyNickname = null;
        _gameManager.profile.gamespyLogin = null;
        _gameManager.profile.gamespyPassword = null;
        GameManager.instance.SaveProgress();
    }

    /// <summary>
    /// Returns {login, password}; the login also serves as the nickname. Example with a length of 8
    /// and a phrase of "ABCDEFGH": the first half is "ABCD", Substring(3, 4) gives "DEFG", and the
    /// login is "ABCD-DEFG".
    /// </summary>
    private string[] generateLoginAndPassword()
    {
        string loginPassPhrase = GameSpyUtils.GenerateRandomStringCharsAndNums(_random, GameManager.instance.multiplayerConsts.LOGIN_LENGTH );                                        
        string nick = loginPassPhrase.Substring(0, loginPassPhrase.Length / 2) + "-" + 
                                    loginPassPhrase.Substring(loginPassPhrase.Length / 2 - 1, loginPassPhrase.Length - loginPassPhrase.Length / 2);                
        
        string pass = getPasswordFromLogin(nick);
        return new string[]{nick, pass};
    }

    /// <summary>
    /// For i from the last index down to 1, swaps element i with the last element, which rotates
    /// every character after the first one place left. "ABCD" becomes "ACDB" and "ABCD-DEFG"
    /// becomes "ACD-DEFGB"; strings of zero or one character come back unchanged.
    /// </summary>
    public static string getPasswordFromLogin(string login)
    {
        char[] charArray = login.ToCharArray();

        for (int i = charArray.Length - 1; i > 0; i--)
        {
            int rInd = charArray.Length - 1;
            char tmp = charArray[i];
            charArray[i] = charArray[rInd];
            charArray[rInd] = tmp;
        }

        return new string(charArray);
    }

    /// <summary>
    /// Moves Update into WAIT_GET_SERVERTIME, where it calls Finish once the time service reports
    /// the time as ready.
    /// </summary>
    private void RequestServerTime()
    {
        GameSpyObject.Instance.GSTime.RequestTime();
        _currentState = AuthState.WAIT_GET_SERVERTIME;
    }

    private void Finish()
    {
        // The combat check runs before the switch to MAP_DISTRICT, and its result is used later to
        // decide whether to jump into COMBAT.
        GameManager.instance.SafeStartOverriding();
        CombatSerializer serv = new CombatSerializer();
        serv.OnAwake(null);
        bool combatShouldStart = serv.NeedStarted();
        _currentState = AuthState.STATE_DONE;
        _gameManager.GoToState(GameManager.State.MAP_DISTRICT);
        // Friend lists are reset and downloaded only for non-guest users; coop partners and PVP
        // data are started for everyone.
        if (!GameSpyUtils.IsUserAGuest())
        {
        GameSpyObject.Instance.FriendsManager.Reset();
        GameSpyObject.Instance.FriendsManager.RequestFriendListsDownload();
        Helpers.LogToConsoleAndFileAsDev("getting friends");
        }
        GameSpyObject.Instance.MatchmakingManager.RequestCoopPartners();
        Tutorial.FinishFunctionIfExist("WaitLoadCombat");
        GameSpyObject.Instance.PVPDataManager.Start();
        // Persists the credentials that succeeded; an empty login or password leaves the saved
        // profile untouched.
        if (_login != null && _login.Length > 0 && _password != null && _password.Length > 0)
        {
            GameManager.instance.profile.gamespyLogin = _login;
            GameManager.instance.profile.gamespyPassword = _password;
            GameManager.instance.profile.gamespyNickname = _nickName;
            GameManager.instance.SaveProgress();
        }
        
        
        //from combat serializer
        if (combatShouldStart && _gameManager.profile.Tutorialstep == string.Empty)
        {
            GameManager.instance.GoToState(GameManager.State.COMBAT);
        }

        GameManager.instance.pveEvent.Init();

        if (LoggingInDone != null)
            LoggingInDone();
    }

    private void registerUserInGameSpy(string[] credentials)
    {
        // Guard against queuing a second creation while one is pending.
        if (_creatingInProgress)
            return;
        _login = credentials[0];
        _password = credentials[1];
        
        // The login string is passed both as the first and as the last string argument of the
        // creation request.
        UserCreationRequest request = new UserCreationRequest(_gameSpy, _login, _password, _login);
        _createQR = GameSpyObject.Instance.queueRequest(request, GameSpyObject.FailureAction.AUTO_RETRY_TNEN_RESTART);
        _creatingInProgress = true;
    }

    /// <summary>
    /// Called every frame; each branch only acts once the request for the current state has
    /// finished, so a pending request simply causes that branch to return without doing anything.
    /// </summary>
    public void Update()
    {
        // Polling state here
        if (_currentState == AuthState.CREATE_USER)
        {
            if (!_creatingInProgress)
                return;

           
             if (_createQR.finished)
             {
                UserCreationRequest createRequest = (UserCreationRequest)_createQR.request;
                if (createRequest.status == Request.RequestStatus.Failure)
                {
                        Helpers.LogToConsoleAndFileAsDev("user couldn't be created, error: " + createRequest.failureCode);
                        Helpers.LogToConsoleAndFileAsDev("details: " + createRequest.failureDetails);
                        String code = createRequest.failureCode;
                        _creatingInProgress = false;
                        // These codes mean the generated name clashed with an existing account, so
                        // fresh credentials are generated and creation is retried while the state
                        // stays CREATE_USER.
                        if (code == "UniqueNicknameAlreadyInUse" || code == "NicknameAlreadyExistsForUser" || code == "UserFoundForEmailButNotSamePassword")
                            registerUserInGameSpy(generateLoginAndPassword());
                        else
                        {
                            String debugMessage = "CreateRequest:" + createRequest.failureCode + " (create user)";
                            _gameManager.OnCriticalNetworkError(ErrorCodes.Code.CREATE_USER_FAILURE, code, debugMessage);
                            _currentState = AuthState.NETWORK_ERROR;
                        }
                        
                      
                        
                }
                else if (createRequest.status == Request.RequestStatus.Success)
                {
                        Helpers.LogToConsoleAndFileAsDev("user creation: success");

                        // Credentials are saved locally before the login is queued, so a restart
                        // at this point takes the stored-credentials path in Start.
                        GameManager.instance.profile.gamespyLogin = _login;
                        GameManager.instance.profile.gamespyPassword = _password;
                    
                        GameManager.instance.SaveProgress();

                        _creatingInProgress = false;

                        UserLoginRequest loginRequest = new UserLoginRequest(_gameSpy, GameManager.instance.profile.gamespyLogin, GameManager.instance.profile.gamespyPassword);
                        _loginQR = GameSpyObject.Instance.queueRequest(loginRequest, GameSpyObject.FailureAction.AUTO_RETRY_TNEN_RESTART);
                        _currentState = AuthState.LOGGING_NEW_USER;

                   
                }
             }
        }
        else if (_currentState == AuthState.LOGGING_IN || _currentState == AuthState.LOGGING_CLAIMED_USER || _currentState == AuthState.LOGGING_NEW_USER)
        {
            if (_loginQR.finished)
            {
                if (_loginQR.request.status == Request.RequestStatus.Failure)
                {
						// These codes mean the credentials do not match any account; they lead
						// back to CREATE_USER with the stored info cleared instead of being
						// treated as a network error.
						if (_loginQR.request.failureCode == "UserNotFound" 
							|| _loginQR.request.failureCode == "InvalidPassword" 
							|| _loginQR.request.failureCode == "InvalidProfile")
						{
							// A claimed token shows the error first and then resets; stored or
							// newly created logins switch state first. Both end in CREATE_USER
							// with _creatingInProgress false, so a new user is only created when
							// CreateNewUser is called.
							if(_currentState == AuthState.LOGGING_CLAIMED_USER)
							{
								if (ShowTokenInputError != null)
                                    ShowTokenInputError(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_TOKEN_DOESNT_EXIST"));
								ResetLoginInfo();
								
									if (_currentState == AuthState.LOGGING_CLAIMED_USER)
									{
										_currentState = AuthState.CREATE_USER;
									}
								
							}
							else
							{
								_currentState = AuthState.CREATE_USER;
								if (ShowTokenInputError != null)
									ShowTokenInputError(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_TOKEN_DOESNT_EXIST"));
								ResetLoginInfo();
							}
						}
						else
						{
							Helpers.LogToConsoleAndFileAsDev("user couldn't be logged in, error: " + _loginQR.request.failureCode);
							Helpers.LogToConsoleAndFileAsDev("details: " + _loginQR.request.failureDetails);
							string debugMessage = "LoginRequest:" + _loginQR.request.failureCode + " state=" + _currentState;
							_gameManager.OnCriticalNetworkError(ErrorCodes.Code.LOGIN_FAILURE, _loginQR.request.failureCode, debugMessage);
							_currentState = AuthState.NETWORK_ERROR;
						}
                }
                else if (_loginQR.request.status == Request.RequestStatus.Success)
                {
                    Helpers.LogToConsoleAndFileAsDev("user login: success, gamespyid: " + GameSpyObject.GameSpy.account.Authenticate_ProfileId);
                    // The time request starts here so that it can run in parallel with the save
                    // read or write; RequestServerTime requests it again afterwards.
                    GameSpyObject.Instance.GSTime.RequestTime();
                    if (_currentState == AuthState.LOGGING_CLAIMED_USER)
                    {
                        CheckOwnSave();
                    }
                    else
                    {
                        // A freshly created account has no remote record yet, so it gets the guest
                        // name and an initial save is written instead of being read.
                        if (_currentState == AuthState.LOGGING_NEW_USER)
                        {
                            _nickName = GameManager.instance.multiplayerConsts.GUEST_NAME;
                            _gameManager.profile.gamespyNickname = _nickName;
                            WriteInitialSave();
                        }
                        else
                        {
                            CheckOwnSave();
                        }
                    }
                }
            }
        }
        else if (_currentState == AuthState.READING_SAVE_DATA)
        {

            if (_readQR.finished)
            {
                if (_readQR.request.status == Request.RequestStatus.Failure)
                {
                    Helpers.LogToConsoleAndFileAsDev("reading failed: " + _readQR.request.failureCode);
                    Helpers.LogToConsoleAndFileAsDev("details: " + _readQR.request.failureDetails);
                        _currentState = AuthState.NETWORK_ERROR;
                        string debugMessage = "ReadRequest:" + _readQR.request.failureCode + " (reading save at login)";
                        _gameManager.OnCriticalNetworkError(ErrorCodes.Code.LOGIN_READ_SAVE_DATA_FAILURE, _readQR.request.failureCode, debugMessage);
                }
                else if (_readQR.request.status == Request.RequestStatus.Success)
                {
                    ReadSaveDataRequest request = (ReadSaveDataRequest)_readQR.request;
                    // An empty or missing result means no record exists for this account; it is
                    // handled in the else branch further down.
                    if (request.data != null && request.data.Count > 0)
                    {
                            // A ban only applies when "is_banned" holds a bool that is true; the
                            // flow stops here with a critical error.
                            if (request.data.ContainsKey("is_banned") && request.data["is_banned"].GetType() == typeof(bool) &&
                                (bool)request.data["is_banned"])
                            {
                                string banReason = GameSpyUtils.GetBanMessage(GameSpyUtils.BanReason.SUSPICIOUS_ACTIVITY);
                                string tempDebugMessage = "set as banned in database";
                                GameManager.instance.OnCriticalNetworkError(ErrorCodes.Code.BANNED_IN_DB, null, tempDebugMessage, true, banReason);
                                _currentState = AuthState.NETWORK_ERROR;
                                return;
                            }
                        // Here "recordid" and "device_id" are read with a direct index and cast,
                        // unlike the optional keys below, which are checked first.
                        GameSpyObject.Instance.SaveDataRecordId = (int)request.data["recordid"];
                            GameSpyObject.Instance.DeviceIDs = (string) request.data["device_id"];
                            Helpers.LogToConsoleAndFileAsDev("after read: recordid = " + GameSpyObject.Instance.SaveDataRecordId);
                            if ( request.data.ContainsKey("coop_msg_ack_time") && request.data["coop_msg_ack_time"] != null )
                            {
								// The acknowledge time is applied only if the stored value is
								// actually a DateTime.
								if( request.data["coop_msg_ack_time"].GetType() == typeof(System.DateTime) )
								{
									GameSpyObject.Instance.MessageManager.CoopMsgAckTime = (System.DateTime)request.data["coop_msg_ack_time"];
								}
                            }
                        // The split save fields are merged into one byte array; an empty result
                        // skips loading and keeps the current local game.
                        byte[] saveAsArray = GameSpyUtils.GetMergedSave(request.data);     
                        if (saveAsArray != null && saveAsArray.Length >  0)
                        {
                            Helpers.LogToConsoleAndFileAsDev("converting to byte array");
                            Helpers.LogToConsoleAndFileAsDev("saveAsArray length = " + saveAsArray.Length);
                            SaveDocument doc = SaveDocument.LoadFromBinaryArray(saveAsArray);
                            if (doc == null)
                            {
                                    _currentState = AuthState.NETWORK_ERROR;
                                    _gameManager.OnCriticalNetworkError(ErrorCodes.Code.CREATE_DOC_FROM_SAVE_DATA_FAILURE, null, "Couldn't create save from downloaded data. Data size: " + saveAsArray.Length);
                                return;
                            }
                            //reset gamemanager, don't reset gamespy
                            _gameManager.Reset();
                            _gameManager.Load(doc);

                                // A non-empty "player_name" from the server wins over the nickname
                                // stored in the profile.
                                if (request.data.ContainsKey("player_name") && request.data["player_name"] != null 
                                    && !string.IsNullOrEmpty((string)request.data["player_name"]))
                                {
                                    _nickName = (string)request.data["player_name"];
                                }
                                else
                                    _nickName = _gameManager.profile.gamespyNickname;

                                if (_login != null && _login.Length > 0 && _password != null && _password.Length > 0)
                                {
                                    _gameManager.profile.gamespyLogin = _login;
                                    _gameManager.profile.gamespyPassword = _password;
                                    _gameManager.SaveProgress();
                                }
                                else
                                {
                                    _gameManager.SaveProgress();
                                }
                        }
                        // Record id and raw save blobs are taken out of the data, so
                        // PVPDataManager only receives the remaining profile fields, with the
                        // record id passed separately.
                        int recordId = -1;
                        if (request.data.ContainsKey("recordid"))
                        {
                            recordId = (int)request.data["recordid"];
                            request.data.Remove("recordid");
                        }
                        if (request.data.ContainsKey("player_save"))
                            request.data.Remove("player_save");
                        if (request.data.ContainsKey("player_save_2"))
                            request.data.Remove("player_save_2");
                            if (request.data.ContainsKey("player_save_3"))
                                request.data.Remove("player_save_3");
                            if (request.data.ContainsKey("player_save_4"))
                                request.data.Remove("player_save_4");
                        UserIdentity ownIdentity;
                        // If the server returned no unique nick, an identity is built from the
                        // service id and the nickname found above.
                        if (string.IsNullOrEmpty(request.userIdentity.uniqueNick))
                        {
                            ownIdentity = new UserIdentity(request.userIdentity.gamespyId, _nickName);
                        }
                        else
                        {
                            ownIdentity = request.userIdentity;
                        }
                        GameSpyObject.Instance.PVPDataManager.SetOwnData(ownIdentity, request.data, recordId);

                        // Each event score is restored only when both the score and its timestamp
                        // key are present.
                        if (request.data.ContainsKey("event_score_1") && request.data.ContainsKey("event_score_1_time"))
                        {
                                GameSpyObject.Instance.LBProfile.InitOldScore(request.data["event_score_1"], request.data["event_score_1_time"], "event_score_1");
                        }

                        if (request.data.ContainsKey("event_score_2") && request.data.ContainsKey("event_score_2_time"))
                        {
                                GameSpyObject.Instance.LBProfile.InitOldScore(request.data["event_score_2"], request.data["event_score_2_time"], "event_score_2");
                        }
                        RequestServerTime();
                        Tutorial.SyncWithSave();
                    }
                    else
                        {
                            // With no record found, a known nickname leads to writing a new
                            // initial save; without one, the token is treated as unknown and the
                            // flow goes back to CREATE_USER.
                            if (_nickName!=null && _nickName.Length > 0)
                            {
                            Helpers.LogToConsoleAndFileAsDev("record not found, create new one");
                            WriteInitialSave();
                        }
                        else
                            {
                            Helpers.LogToConsoleAndFileAsDev("didn't find record belonging to this token, create fresh user");
                            _currentState = AuthState.CREATE_USER;
                            if (ShowTokenInputError != null)
                                ShowTokenInputError(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_TOKEN_DOESNT_EXIST"));
                            ResetLoginInfo();
                            }
                    }
                }
            }
        }
        else if (_currentState == AuthState.WRITING_SAVE_DATA)
        {
            if (_writeQR.finished)
            {
                WriteSaveDataRequest request = (WriteSaveDataRequest)_writeQR.request;
                if (request.status == Request.RequestStatus.Failure)
                {
                    Helpers.LogToConsoleAndFileAsDev("failure code: " + request.failureCode);
                    Helpers.LogToConsoleAndFileAsDev("failuer details: " + request.failureDetails);
                    _currentState = AuthState.NETWORK_ERROR;
                    string debugMessage = "WriteRequest:" + request.failureCode + " (writing initial save)";
                    _gameManager.OnCriticalNetworkError(ErrorCodes.Code.WRITE_INITIAL_SAVE_FAILURE, request.failureCode, debugMessage);
                }
                else if (request.status == Request.RequestStatus.Success)
                {
                    // The record id returned by the write is given to both PVPDataManager and
                    // GameSpyObject, replacing the -1 set in WriteInitialSave.
                    GameSpyObject.Instance.PVPDataManager.SetRecordId(request.RecordId);
                    GameSpyObject.Instance.SaveDataRecordId = request.RecordId;
                    RequestServerTime();
                    Tutorial.SyncWithSave();
                }
            }
        }
        else if (_currentState == AuthState.WAIT_GET_SERVERTIME)
        {
            // Finish runs once and moves the state to STATE_DONE, so this branch does not fire
            // again.
            if (GameSpyObject.Instance.GSTime.IsTimeReady())
                Finish();
        }
    }

    private void CheckOwnSave()
    {
        // Fields fetched from the "player_data_and" table; the save-reading branch of Update
        // expects "recordid" and "device_id" to be among them whenever a record exists.
        string[] keys = {"player_name", "player_save", "player_save_2", "player_save_3", 
                       "player_save_4", "is_banned", "last_update_time", "coop_msg_ack_time", "friend_slots_purchased",
                       "recordid", "event_score_1", "event_score_1_time", "event_score_2", "event_score_2_time", "device_id" };

        ReadSaveDataRequest readRequest = new ReadSaveDataRequest(_gameSpy, "player_data_and", keys);
        _readQR = GameSpyObject.Instance.queueRequest(readRequest, GameSpyObject.FailureAction.AUTO_RETRY_TNEN_RESTART);
        _currentState = AuthState.READING_SAVE_DATA;
    }

    private void WriteInitialSave()
    {
		// Credentials go into the profile before the reset and new game so that SaveProgress below
		// stores them along with the fresh game.
		_gameManager.profile.gamespyLogin = _login;
		_gameManager.profile.gamespyPassword = _password;
        Helpers.LogToConsoleAndFileAsDev("WriteInitialSave");
        _gameManager.Reset();
        _gameManager.isNewGame = true;
        _gameManager.NewGame();
        GameManager.instance.SaveProgress();
        // saveData is written to the server; playerData only carries the name for the local PVP
        // data, with -1 as the record id until the write reports the real one.
        Dictionary<string, System.Object> saveData = new Dictionary<string, System.Object>(), playerData = new Dictionary<string, System.Object>();
        saveData.Add("player_name" , _nickName);
        saveData.Add("player_level" , 1);
        saveData.Add("contested_soft", 0);
        saveData.Add("push_token", string.Empty);
        playerData.Add("player_name", _nickName);
        UserIdentity ownIdentity = new UserIdentity(GameSpyObject.GameSpy.account.Authenticate_ProfileId, _nickName);
        GameSpyObject.Instance.PVPDataManager.SetOwnData(ownIdentity, playerData, -1);
        WriteSaveDataRequest writeRequest = new WriteSaveDataRequest(_gameSpy, "player_data_and", saveData);
        // Unlike the other requests, this write uses the RESTART failure action instead of
        // AUTO_RETRY_TNEN_RESTART.
        _writeQR = GameSpyObject.Instance.queueRequest(writeRequest, GameSpyObject.FailureAction.RESTART);
        _currentState = AuthState.WRITING_SAVE_DATA;    
    }


    /// <summary>
    /// Always shows the exit prompt and returns true regardless of the current state.
    /// </summary>
    public bool HandleBackKey()
    {
		MenuManager.ShowExitPrompt(null);
        return true;
    }
	
	//just sign in through google. I thought about not naming this LoginWith*, since it's being misleading,
	//but otherwise class looks too messily mixed with platform-specific things.
	public void LogInWithGooglePlus(string token)
	{
		// Does nothing on devices without Play Services. A null token starts the platform sign-in;
		// a non-null token goes straight to a claimed-token login without raising ShowConnecting.
		if (Zenmetor.Plugins.ASocial.PlayGameServices.IsPlayServicesSupportedOnDevice())
		{
			if (token == null)
			{
				_currentState = AuthState.GOOGLE_PLUS;
				Zenmetor.Plugins.ASocial.PlayGameServices.SignIn();
				if (ShowConnecting != null)
				{
					ShowConnecting();
				}

			}
			else
			{
				LogInWithTokenEntered(token, false);
			}
		}
	}
	
	/// <summary>
	/// Raises ShowConnecting itself, because CreateNewUser does not.
	/// </summary>
	public void LogInNewUser()
	{
		if (ShowConnecting != null)
			ShowConnecting();
		CreateNewUser();
	}

    /// <summary>
    /// Lets callers observe the flow, for example to tell NETWORK_ERROR or STATE_DONE apart from
    /// the in-progress states.
    /// </summary>
    public AuthState State()
    {
        return _currentState;
    }
}
