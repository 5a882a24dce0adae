/*
 * Serializes GameSpy traffic through one scene singleton. Callers pass a request and a
 * FailureAction to queueRequest and keep the returned QueuedRequest. Each frame while the server
 * is available, Update runs only the head of the queue. On success, failure or timeout it chooses
 * retry, give-up or queue-wide abort from the FailureAction, then marks the handle finished and
 * dequeues it. Callers therefore poll finished and finalResult. Static Setup builds the client and
 * binds the instance on first access. The class also lazily owns the feature managers and writes
 * the player's save record.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.GameSpy;
using Zenmetor.Localization;
using static ErrorCodes;

public class GameSpyObject : MonoBehaviour
{
	/// <summary>
	/// RESTART aborts the whole queue on the first failure. The two AUTO_RETRY modes re-run the
	/// request after send errors, timeout failures or a local timeout. They then end with
	/// CRITICAL_ERROR (TNEN_RESTART) or NON_CRITICAL_CONNECTION_ERROR (THEN_IGNORE), and other
	/// failure codes end at once with that same result. IGNORE ends any failure as non-critical.
	/// </summary>
	public enum FailureAction
	{
		RESTART,
		AUTO_RETRY_TNEN_RESTART,
		AUTO_RETRY_THEN_IGNORE,
		IGNORE
	}
	/// <summary>
	/// REQUEUEING is an internal marker that makes the next Update cancel and re-execute the head
	/// request. The other values are outcomes or progress reported to the caller through the
	/// handle.
	/// </summary>
	public enum FinalResult
	{
		SUCCESS,
		NON_CRITICAL_CONNECTION_ERROR,
		CRITICAL_ERROR,
		IN_PROGRESS,
		NOT_STARTED,
		REQUEUEING
	}
	/// <summary>
	/// Handle returned by queueRequest. The queue and the caller share the same object, so setting
	/// finished and finalResult here is how results reach callers such as GameSpyBasedTime.
	/// </summary>
	public class QueuedRequest
	{
		public Request			request;
		public FailureAction	failureAction;
		public bool				finished;
		public FinalResult		finalResult;
		public int				errorCode;

		public QueuedRequest()
		{
		}
	}

//vars

    private static GameSpyObject _instance = null;

	/// <summary>
	/// FIFO of pending work; it is created only in Setup, and only its head is ever executed.
	/// </summary>
	private Queue<QueuedRequest>	_requestQueue;

	public DataList pvpEventsList;
	
	/// <summary>
	/// Counts successful WriteSaveDataRequest completions since Setup.
	/// </summary>
	private int _saveCounter;
	public int SaveCounter { get { return _saveCounter; } }

    /// <summary>
    /// Every access runs Setup, so the first call creates the client and binds the instance. It
    /// returns null while no scene object named GameSpyObj exists.
    /// </summary>
    public static GameSpyObject Instance { get { Setup(); return _instance; } }

	private static Zenmetor.GameSpy.GameSpy			_gameSpy;

    private MessageManager _messageManager;
    private FriendsManager _friendsManager;
    private MatchmakingManager _matchmakingManager;
    private PVPDataManager _pvpDataManager;
	private GameSpyBasedTime		_gsTime;
	private LeaderboardProfile		_lbProfile;
    private LeaderboardManager _lbManager;
    private ServerStatusManager _serverStatusManager;
    private PopupLogin _loginManager;
    private PopupCreateName _createNamePopup;

	/// <summary>
	/// Set to -1 by Setup; SaveExternalGameSpy writes nothing until it is positive.
	/// </summary>
	private int						_saveDataRecordId;
	
	private string					_deviceIDs;
	
    public static Zenmetor.GameSpy.GameSpy GameSpy { get { Setup(); return _gameSpy; } }
    public MessageManager MessageManager { get { if (_messageManager == null) { _messageManager = new MessageManager(); } return _messageManager; } }
    public FriendsManager FriendsManager { get { if (_friendsManager == null) { _friendsManager = new FriendsManager(); } return _friendsManager; } }
    public MatchmakingManager MatchmakingManager { get { if (_matchmakingManager == null) { _matchmakingManager = new MatchmakingManager(); } return _matchmakingManager; } }
    public PVPDataManager PVPDataManager { get { if (_pvpDataManager == null) { _pvpDataManager = new PVPDataManager(); } return _pvpDataManager; } }
	public GameSpyBasedTime GSTime { get { if (_gsTime == null) { _gsTime = new GameSpyBasedTime(); _gsTime.Reset(); } return _gsTime; ;} }
	public LeaderboardProfile LBProfile { get { if (_lbProfile == null) { _lbProfile = new LeaderboardProfile(); } return _lbProfile; ;} }
    public LeaderboardManager LeaderboardManager { get { if (_lbManager == null) { _lbManager = new LeaderboardManager(); } return _lbManager; } }
    public ServerStatusManager ServerStatusManager { get { if (_serverStatusManager == null) { _serverStatusManager = new ServerStatusManager(); } return _serverStatusManager; } }
    public PopupLogin LoginManager { get { if (_loginManager == null) { _loginManager = new PopupLogin(); } return _loginManager; } }
	
	/// <summary>
	/// Attempts counted for the head request. It is reset to 0 when a new request first executes
	/// but not on requeue, so it counts all retries of one request.
	/// </summary>
	private int						_retryCounter;
	
	public int SaveDataRecordId
	{
		get { return _saveDataRecordId; }
		set { _saveDataRecordId = value; }
	}
	public string DeviceIDs
	{
		get { return _deviceIDs; }
		set { _deviceIDs = value; }
	}
	
    /// <summary>
    /// Reads the static client field directly rather than through GameSpy, so Setup must already
    /// have run.
    /// </summary>
    public static bool IsLoggedIn()
    {
        return _gameSpy.account.Authenticate_ProfileId > 0;
    }
	
	/// <summary>
	/// Builds one record write from profile state plus the serialized save and queues it with
	/// AUTO_RETRY_TNEN_RESTART. It returns silently unless the account is authenticated, a record
	/// id has been assigned and server time is synced.
	/// </summary>
	public void SaveExternalGameSpy(SaveDocument doc)
	{
        if (GameSpy.account.Authenticate_ProfileId <= 0 ||
            Instance.SaveDataRecordId <= 0 ||
            !Instance.GSTime.IsTimeReady())
	    {
	        return;
	    }
        Helpers.LogToConsoleAndFileAsDev("################ SaveExternalGameSpy called #################");
		// Dictionary.Add throws on a repeated key, so every key added below, including the event
		// column names, must be distinct.
		Dictionary<string, object>	data = new Dictionary<string, object>();
		
		data.Add(GameSpyConsts.FIELD_PLAYER_LEVEL, GameManager.instance.profile.level);
		data.Add(GameSpyConsts.FIELD_PLAYER_NAME, Instance.PVPDataManager.OwnRecord.user.uniqueNick);
		data.Add(GameSpyConsts.FIELD_HARD_CURRENCY, GameManager.instance.profile.money.hard);
		data.Add(GameSpyConsts.FIELD_CONTESTED_SOFT, GameManager.instance.profile.money.soft);
		
		if(GameManager.instance.profile.PushToken != null)
		{
			data.Add(GameSpyConsts.FIELD_PUSH_TOKEN, GameManager.instance.profile.PushToken);
		}

		data.Add(GameSpyConsts.FIELD_BUILD_TAG,		Zenmetor.UnityBuildSystem.BuildInfo.buildTag);
		
		data.Add("recordid", Instance.SaveDataRecordId);
		Helpers.LogToConsoleAndFileAsDev("saving: recordid = "+Instance.SaveDataRecordId);
		
		string deviceIDs = Utils.getUpdatedDeviceIDs(Instance.DeviceIDs);
		// Strings over 256 characters are cut to their first 255.
		if(deviceIDs.Length > 256)
		{
			deviceIDs = deviceIDs.Substring(0, 255);
		}
		data.Add(GameSpyConsts.FIELD_DEVICE_ID, deviceIDs);

		if(Instance.GSTime.IsTimeReady())
		{
			DateTime now = Instance.GSTime.GetTime();
			data.Add(GameSpyConsts.FIELD_LAST_UPDATE_TIME, now);

			//Push last event score
			Score currentEventGSScore = LBProfile.GetCurrentEventScore();
			// The event score and its time go to columns named after the current event, so which
			// columns are written depends on the active event.
			if(currentEventGSScore != null)
			{
				int eventCol = GameManager.instance.pveEvent.GetCurrentEvent().tableColumn;
				data.Add( PVEEvent.GetEventScoreColumnName(GameManager.instance.pveEvent.GetCurrentEvent()) , currentEventGSScore.ScoreValue );
				data.Add( PVEEvent.GetEventTimeColumnName(GameManager.instance.pveEvent.GetCurrentEvent()) , currentEventGSScore.LastScoreTime );
			}
		}
		
		CardGangster leader = GameManager.instance.profile.gangsterDeck.GetLeader();
		Helpers.LogToConsoleAndFileAsDev("leader: "+leader);
		if(leader != null)
		{
			data.Add(GameSpyConsts.FIELD_LEADER_ID, leader.data.id);
			data.Add(GameSpyConsts.FIELD_LEADER_LEVEL, leader.level);
			data.Add(GameSpyConsts.FIELD_ABILITY_LEVEL, leader.abilityLevel);
		}
		
		if(Instance.MessageManager.CoopMsgAckTime.CompareTo(DateTime.MinValue) != 0)
		{
			data.Add(GameSpyConsts.FIELD_COOP_MSG_ACK_TIME, Instance.MessageManager.CoopMsgAckTime);
		}
		data.Add(GameSpyConsts.FIELD_FRIEND_SLOTS_PURCHASED, GameManager.instance.profile.NumberOfFriendSlotsPurchased);
		
		Helpers.LogToConsoleAndFileAsDev("{{{{{{{{{{{{{{{{{{ SAVE DETAILS }}}}}}}}}}}}}}}}}}}}}:");
		foreach(KeyValuePair<string, object> kvp in data)
		{
			Helpers.LogToConsoleAndFileAsDev("Key: "+kvp.Key+", Value: "+kvp.Value);
		}
		
		//save bytes split into correct number of fields
		byte[] outBytes = doc.AsByteArray(null);
		Helpers.LogToConsoleAndFileAsDev("save data size: "+outBytes.Length);
		//make data fields empty 
		for(int i = 0; i<GameSpyConsts.SAVE_FIELDS.Length; i++)
		{
			// All save fields start as zero-length arrays, so each one is present in the write and
			// any part not filled below is sent empty.
			data.Add(GameSpyConsts.SAVE_FIELDS[i], new byte[0]);
		}
		
		int byteTotallyChanged = 0;
		int assignedFieldNumber = 0;
		
		// With strict greater-than, a remainder of exactly 8000 bytes skips the loop and lands in
		// the final part. 32,000 bytes fit in four fields, while 32,001 fills all four inside the
		// loop and reaches the return, so nothing is queued.
		while(outBytes.Length - byteTotallyChanged > GameSpyConsts.MAX_DATA_SIZE)
		{
			byte[] tempBytes = new byte[GameSpyConsts.MAX_DATA_SIZE];
			Array.Copy(outBytes, byteTotallyChanged, tempBytes, 0, GameSpyConsts.MAX_DATA_SIZE);
			data[GameSpyConsts.SAVE_FIELDS[assignedFieldNumber]] = tempBytes;
			
			byteTotallyChanged += GameSpyConsts.MAX_DATA_SIZE;
		    assignedFieldNumber++;
		    if(assignedFieldNumber >= GameSpyConsts.SAVE_FIELDS.Length)
			{
				Helpers.LogToConsoleAndFileAsDev("Save file is too large!!!");
				return;
			}
		}
		
		// The last part holds whatever is left, which is zero bytes when the serialized save is
		// empty.
		byte[] tempByteFinal = new byte[outBytes.Length-byteTotallyChanged];
		Array.Copy(outBytes, byteTotallyChanged, tempByteFinal, 0, tempByteFinal.Length);
		data[GameSpyConsts.SAVE_FIELDS[assignedFieldNumber]] = tempByteFinal;
		
		WriteSaveDataRequest r = new WriteSaveDataRequest(_gameSpy, "player_data_and", data);
      queueRequest(r, GameSpyObject.FailureAction.AUTO_RETRY_TNEN_RESTART);
	}
	
//funcs
	
	public void Update()
	{
		// While the server is reported unavailable the queue is frozen. A running head request's
		// start time keeps aging, though, so time spent paused counts toward the connection
		// timeout.
		if(!Instance.ServerStatusManager.ServerAvailable)
		{
			return;
		}
		// Only the head is handled each frame, so requests run one at a time in queue order.
		if(_requestQueue != null && _requestQueue.Count > 0 && _requestQueue.Peek().request != null)
		{
			// Checked before status, because a requeued request may still report Failure from its
			// last attempt and would otherwise be handled as a new failure.
			if(_requestQueue.Peek().finalResult == FinalResult.REQUEUEING)
			{
				_requestQueue.Peek().request.Cancel();
				_requestQueue.Peek().request.Execute();
				_requestStartTime = Time.realtimeSinceStartup;
				_requestQueue.Peek().finalResult = FinalResult.IN_PROGRESS;
				Helpers.LogToConsoleAndFileAsDev("RQ: requeue "+_requestQueue.Peek().request);
				NetworkLogger.LogLive("Execute request (repeat) "+_requestQueue.Peek().request);
			}
			else if(_requestQueue.Peek().request.status == Request.RequestStatus.NotStarted)
			{
				_requestQueue.Peek().request.Execute();
				_requestStartTime = Time.realtimeSinceStartup;
				_retryCounter = 0;
				_requestQueue.Peek().finalResult = FinalResult.IN_PROGRESS;
				Helpers.LogToConsoleAndFileAsDev("RQ: called execute on "+_requestQueue.Peek().request);
				NetworkLogger.LogLive("Execute request "+_requestQueue.Peek().request);
			}
			else if(_requestQueue.Peek().request.status == Request.RequestStatus.Success)
			{
				Helpers.LogToConsoleAndFileAsDev("RQ: success with "+_requestQueue.Peek().request);
				_requestQueue.Peek().finalResult = FinalResult.SUCCESS;

				// Exact type match, so only WriteSaveDataRequest itself, not a subclass, bumps
				// SaveCounter.
				if(_requestQueue.Peek().request.GetType() == typeof(WriteSaveDataRequest))
				{
					_saveCounter++;
				}
				SetRequestAsFinished();
			}
			else if( _requestQueue.Peek().request.status == Request.RequestStatus.Failure || TimeOutNeedsToInvoke())
			{
				// MinValue is reported to analytics when server time has not been synced.
				DateTime time = DateTime.MinValue;
				if(Instance.GSTime.IsTimeReady())
				{
					time = Instance.GSTime.GetTime();
				}

				string details = _requestQueue.Peek().request.failureCode + ": " + _requestQueue.Peek().request.failureDetails;
				bool showPopup = false;
				if(_requestQueue.Peek().failureAction == FailureAction.RESTART) {
					Helpers.LogToConsoleAndFileAsDev("RQ: restart after failure with "+_requestQueue.Peek().request);
					_requestQueue.Peek().finalResult = FinalResult.CRITICAL_ERROR;
					SetRequestAsFinished();
					ClearQueque();
					showPopup = true;
				}
				else if(_requestQueue.Peek().failureAction == FailureAction.AUTO_RETRY_THEN_IGNORE) {
					// The retry limit depends on the failure code: 5 for ErrorSendingRequest,
					// otherwise 2. With >= here, ErrorSendingRequest gives up on the fifth failure
					// (one run plus four reruns) and the other retryable cases on the second.
					if(_requestQueue.Peek().request.failureCode == "ErrorSendingRequest" || _requestQueue.Peek().request.failureCode == "Timeout" || TimeOutNeedsToInvoke())
					{
						Helpers.LogToConsoleAndFileAsDev("RQ: retry request "+_requestQueue.Peek().request);
						int retryCount = (_requestQueue.Peek().request.failureCode == "ErrorSendingRequest")?5:2;
						
						_retryCounter++;
						if(_retryCounter >= retryCount)
						{
							_requestQueue.Peek().finalResult = FinalResult.NON_CRITICAL_CONNECTION_ERROR;
							SetRequestAsFinished();
						}
						else
						{
							RequeueRequest();
						}
					}
					else
					{
						_requestQueue.Peek().finalResult = FinalResult.NON_CRITICAL_CONNECTION_ERROR;
						SetRequestAsFinished();
					}
					showPopup = false;
				}
				else if( _requestQueue.Peek().failureAction == FailureAction.AUTO_RETRY_TNEN_RESTART) {
					if(_requestQueue.Peek().request.failureCode == "ErrorSendingRequest" || _requestQueue.Peek().request.failureCode == "Timeout" || TimeOutNeedsToInvoke())
					{
						Helpers.LogToConsoleAndFileAsDev("RQ: retry request "+_requestQueue.Peek().request);
						int retryCount = (_requestQueue.Peek().request.failureCode == "ErrorSendingRequest")?5:2;
						
						_retryCounter++;
						// With > here, ErrorSendingRequest gives up on the sixth failure (one run
						// plus five reruns) and the other retryable cases on the third.
						if(_retryCounter > retryCount)
						{
							_requestQueue.Peek().finalResult = FinalResult.CRITICAL_ERROR;

							// Save and time failures escalate to the game's critical error handler
							// and abort the rest of the queue. Any other request type is only
							// dequeued, so later requests still run.
							if(_requestQueue.Peek().request.GetType() == typeof(WriteSaveDataRequest))
							{
								string failureStr = "Saving failed; error:"+_requestQueue.Peek().request.failureCode+"; details:"+_requestQueue.Peek().request.failureDetails;
								GameManager.instance.OnCriticalNetworkError(Code.WRITE_SAVE_FAILURE, _requestQueue.Peek().request.failureCode, failureStr);
								ReportRequestEnd(_requestQueue.Peek().request.ToString(), true);
								SetRequestAsFinished();
								ClearQueque();
							}
							else if(_requestQueue.Peek().request.GetType() == typeof(ServerTimeRequest))
							{
								string failureStr = "ServerTimeRequst failure: error="+_requestQueue.Peek().request.failureCode+", details: "+_requestQueue.Peek().request.failureDetails;
								GameManager.instance.OnCriticalNetworkError(	Code.SERVER_TIME_REQUEST_FAILURE, 
																				_requestQueue.Peek().request.failureCode, 
																				failureStr,
																				true,
																				Strings.GetString("IDS_TEXTS_NETWORK_ERROR_LOADING_SCREEN")
																			);
								ReportRequestEnd(_requestQueue.Peek().request.ToString(), true);
								SetRequestAsFinished();
								ClearQueque();
							}
							else
							{
								SetRequestAsFinished();
							}
						}
						else
						{
							RequeueRequest();
						}
					}
					else
					{
						// Non-retryable failure: every request type is dequeued and the whole
						// queue is cleared.
						_requestQueue.Peek().finalResult = FinalResult.CRITICAL_ERROR;
						
						if(_requestQueue.Peek().request.GetType() == typeof(WriteSaveDataRequest))
						{
							string failureStr = "Saving failed; error:"+_requestQueue.Peek().request.failureCode+"; details:"+_requestQueue.Peek().request.failureDetails;
							GameManager.instance.OnCriticalNetworkError(Code.WRITE_SAVE_FAILURE, _requestQueue.Peek().request.failureCode, failureStr);
						}
						else if(_requestQueue.Peek().request.GetType() == typeof(ServerTimeRequest))
						{
							string failureStr = "ServerTimeRequst failure: error="+_requestQueue.Peek().request.failureCode+", details: "+_requestQueue.Peek().request.failureDetails;
							GameManager.instance.OnCriticalNetworkError(Code.SERVER_TIME_REQUEST_FAILURE, 
																		_requestQueue.Peek().request.failureCode, 
																		failureStr,
																		true,
																		Strings.GetString("IDS_TEXTS_NETWORK_ERROR_LOADING_SCREEN")
																		);
						}
						SetRequestAsFinished();
						ClearQueque();
					}
					showPopup = true;
				}
				else if( _requestQueue.Peek().failureAction == FailureAction.IGNORE ) {
					Helpers.LogToConsoleAndFileAsDev("RQ: ignore failure with "+_requestQueue.Peek().request);
					Helpers.LogToConsoleAndFileAsDev("details of falure: "+_requestQueue.Peek().request.failureCode+": "+_requestQueue.Peek().request.failureDetails);
					
					if(_requestQueue.Peek().request.failureCode == "ErrorSendingRequest" || _requestQueue.Peek().request.failureCode == "Timeout")
					{
						_requestQueue.Peek().finalResult = FinalResult.NON_CRITICAL_CONNECTION_ERROR;
						SetRequestAsFinished();
					}
					else
					{
						_requestQueue.Peek().finalResult = FinalResult.NON_CRITICAL_CONNECTION_ERROR;
						SetRequestAsFinished();
					}
					showPopup = false;
				}
				
				// Each handled failure is reported once, with showPopup true only for RESTART and
				// AUTO_RETRY_TNEN_RESTART. Retries also report, so one request can send several
				// reports.
				GameAnalytics.SendNetworkErrorInfo( details,
						GameManager.instance.profile.gamespyLogin,
						GameManager.instance.profile.gamespyNickname,
						time.ToString(),
						showPopup,
						GameManager.instance.profile.level);
			}
		}
	}

	/// <summary>
	/// -1 means no request is timed; otherwise this is true once elapsed realtime exceeds
	/// GAMESPY_CONNECTION_TIMEOUT.
	/// </summary>
	private bool	TimeOutNeedsToInvoke() {
		return ( _requestStartTime != -1 && 
				(Time.realtimeSinceStartup - _requestStartTime) > GameManager.instance.multiplayerConsts.GAMESPY_CONNECTION_TIMEOUT);
	}

	/// <summary>
	/// Order matters: the handle is flagged and the duration reported while the request is still at
	/// the head. Then it is dequeued and the timer cleared, so the next request starts untimed.
	/// </summary>
	private void SetRequestAsFinished()
	{
		Helpers.LogToConsoleAndFileAsDev("RQ: request "+_requestQueue.Peek().request+" is being removed from the queue");
		_requestQueue.Peek().finished = true;
		NetworkLogger.LogLive("Finished request: "+_requestQueue.Peek().request);
		if(_requestQueue.Peek().request.status == Request.RequestStatus.Failure)
		{
			NetworkLogger.LogLive("Failure code: "+_requestQueue.Peek().request.failureCode);
			NetworkLogger.LogLive("Failure details: "+_requestQueue.Peek().request.failureDetails);
			NetworkLogger.LogLive("Failure action: "+_requestQueue.Peek().failureAction);
		}
		ReportRequestEnd(_requestQueue.Peek().request.ToString(), true);
		_requestQueue.Dequeue();
		_requestStartTime = -1f;
	}
	
	/// <summary>
	/// Only the head's handle is flagged finished; handles of requests behind it are dropped with
	/// the queue and keep finished false.
	/// </summary>
	private void ClearQueque()
	{
		if(_requestQueue != null && _requestQueue.Count > 0 && _requestQueue.Peek() != null)
		{
			Helpers.LogToConsoleAndFileAsDev("RQ: after failing of "+_requestQueue.Peek().request+" the queue is cleared");
			_requestQueue.Peek().finished = true;
		}
		_requestStartTime = -1f;
		_requestQueue.Clear();
	}
	
	/// <summary>
	/// Defers the rerun to the next Update, which sees REQUEUEING and re-executes the head.
	/// </summary>
	public void RequeueRequest()
	{
		_requestQueue.Peek().finalResult = FinalResult.REQUEUEING;
		_requestStartTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Appends without executing; the request starts when it reaches the head in Update. Setup must
	/// already have created the queue.
	/// </summary>
	public QueuedRequest	queueRequest(Request request, FailureAction action)
	{
		Helpers.LogToConsoleAndFileAsDev("GSO: queuing request "+request);
		QueuedRequest	qr = new QueuedRequest();

		qr.request = request;
		qr.failureAction = action;

		_requestQueue.Enqueue(qr);
		qr.finished = false;
		qr.finalResult = FinalResult.NOT_STARTED;
		return qr;
	}


    /// <summary>
    /// Resets the managers and the time helper, creating any not yet built through their lazy
    /// getters. The queue itself is left as it is.
    /// </summary>
    public void Reset()
    {
		MessageManager.Reset();
		FriendsManager.Reset();
        MatchmakingManager.Reset();
        PVPDataManager.Reset();
        GSTime.Reset();
		_requestStartTime = -1f;
    }
	
	/// <summary>
	/// Idempotent lazy init: the client is built once from Consts values. The instance is bound to
	/// the GameSpyObj scene object, and its queue, save counter and record id (-1) are initialized
	/// only here.
	/// </summary>
	static void Setup()
	{
        if (_gameSpy == null)
        {
            _gameSpy = new Zenmetor.GameSpy.GameSpy(Consts.GAMESPY_GAME_NAME, Consts.GAMESPY_GAME_ID, Consts.GAMESPY_SECRET_KEY, Consts.GAMESPY_ACCESS_KEY, Consts.GAMESPY_PARTNER_CODE, Consts.GAMESPY_NAMESPACE_ID);
			Helpers.LogToConsoleAndFileAsDev("*** connecting to database "+Consts.GAMESPY_GAME_NAME);
        }
        if (_instance == null)
        {
            GameObject foundGSObj = GameObject.Find("GameSpyObj");
            if (foundGSObj != null)
            {
                GameSpyObject found = foundGSObj.GetComponent<GameSpyObject>();
                _instance = found;
                _instance._requestQueue = new Queue<QueuedRequest>();
                _instance._saveCounter = 0;
                _instance._saveDataRecordId = -1;
            }
        }
	}

    public void SetNumberOfFriendTabNotifications()
    {
        // Does nothing without a subscriber. Guests get "!" and others get the sum of new friends
        // this session and unread messages; for example, 2 + 3 sends "5".
        if (friendTabNotificationsChanged != null)
        {
            if(GameSpyUtils.IsUserAGuest())
            {
                friendTabNotificationsChanged("!");
            }
            else
            {
                friendTabNotificationsChanged((Instance.FriendsManager.GetNumOfNewFriendsThisSession() + Instance.MessageManager.GetNumberOfUnreadMessages()).ToString());
            }
        }
    }

    public System.Action<string> friendTabNotificationsChanged;

	/// <summary>
	/// Realtime when the head request last started or was requeued, or -1 when none is timed. It is
	/// shared by the timeout check and duration reporting.
	/// </summary>
	private float	_requestStartTime = -1;
	/// <summary>
	/// Skips reporting unless a start time is set. The request type is the text after the last dot,
	/// so a name such as Zenmetor.GameSpy.ServerTimeRequest reports ServerTimeRequest, and a name
	/// with no dot is used whole.
	/// </summary>
	private void ReportRequestEnd(string requestname, bool report)
	{
		if(report && _requestStartTime > 0)
		{
			string requestType = requestname.Substring(requestname.LastIndexOf(".")+1);
			GameAnalytics.GamespyRequestDuration(requestType, Time.realtimeSinceStartup - _requestStartTime, GameManager.instance.profile.level);
		}
	}
}
