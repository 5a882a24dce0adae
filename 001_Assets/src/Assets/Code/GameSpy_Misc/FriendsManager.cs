/*
 * Keeps the local player's friend list, sent friend invitations and friends' score data in step
 * with the GameSpy backend, and runs user search, invite, accept and remove operations against it.
 * Public Request methods only set flags or add items to queues. Update is polled repeatedly: in
 * STATE_IDLE it starts at most one pending job in a fixed priority order by queuing a request
 * through GameSpyObject.Instance.queueRequest, then waits in a matching state until that request's
 * finalResult is SUCCESS or NON_CRITICAL_CONNECTION_ERROR. It then updates the lists and flags,
 * returns to idle and may raise actionFriendListChanged. Callers poll the status methods for
 * results. Reset must run first, because it creates the collections and leaves STATE_NOT_STARTED.
 * The class also records which gift messages were accepted.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Zenmetor.GameSpy;
using Hashtable = System.Collections.Generic.Dictionary<string, object>;

/// <summary>
/// Handles friends list functionality
/// </summary>
public class FriendsManager
{
    /// <summary>
    /// Update has a case only for STATE_IDLE and the waiting states, so while the manager is in
    /// STATE_NOT_STARTED or STATE_ERROR each Update call does nothing.
    /// </summary>
    private enum FMState
    {
        STATE_NOT_STARTED,
        STATE_IDLE,
        STATE_GETTING_FRIENDS,
        STATE_GETTING_SENT_INVITES,
        STATE_GETTING_COMBAT_INFO,
        STATE_SEARCHING_USER,
        STATE_GETTING_USER_LEVEL,
        STATE_SENDING_INVITATION,
        STATE_GETTING_FRIEND_DATA,
        STATE_REMOVING_FRIEND,
        STATE_SENDING_MESSAGE,
        STATE_SECURING_FRIENDSHIP,
        STATE_ERROR
    };
    /// <summary>
    /// Changed only by the constructor, Reset and Update. A waiting state returns to STATE_IDLE
    /// only on SUCCESS or NON_CRITICAL_CONNECTION_ERROR; any other finalResult keeps it waiting,
    /// and the next Update polls the same request again.
    /// </summary>
    private FMState _fmState;

    /// <summary>
    /// Read-only pairing of a message with a recipient id, fixed at construction.
    /// </summary>
    private sealed class GiftData
    {
        internal GiftData(Message message, int recepientId)
        {
            Message = message;
            RecepientId = recepientId;
        }

        internal Message Message { get; private set; }
        internal int RecepientId { get; private set; }
    }
    /// <summary>
    /// Ids of broadcast gift messages already accepted; as a set, a repeated id is stored once. It
    /// is saved and restored as a semicolon-joined string through GetGiftsInfo and
    /// OnGiftsInfoLoaded, and Reset does not clear it.
    /// </summary>
    private readonly HashSet<int> _acceptedBroadcastGiftIds = new HashSet<int>();
    /// <summary>
    /// Accepted non-broadcast gift messages, held until DeleteNonBroadcastGiftMessages deletes them
    /// on the server; Reset does not clear this list.
    /// </summary>
    private readonly List<Message> _nonBroadcastGiftMessages = new List<Message>();

    /// <summary>
    /// The local player, passed as owner to every request Update queues; null when the
    /// parameterless Reset finds no own PVP record.
    /// </summary>
    private UserIdentity _ownerUser;

    // Developers settings for keeping the friend list updated
    private float _friendListReloadTimer = 0f;

    // current friend list
    private List<UserIdentity> _friends;

    // Cached war stats
    private List<ScoreRecord> _friendsFightInfo;
    /// <summary>
    /// Pending sent invitations. A successful download replaces the list and a successful send
    /// appends to it. An entry is removed when its user becomes a friend, when a reply is handled,
    /// or when it expires.
    /// </summary>
    List<Message> _invitedFriends;  // List of 'friend request' messages

    /// <summary>
    /// Fields requested by the user search, the friend details read and the score query; later code
    /// reads leader_id, player_level and ability_level back from the returned tables.
    /// </summary>
    private String[] _friendCombatInfoFields = { "player_level", "leader_id", "leader_level", "ability_level", "last_update_time", "friend_slots_purchased" };

    // friendship invitations to send
    List<Message> _friendshipInvitationsToSend;

    // who do you want to remove from friends?
    List<UserIdentity> _friendsToRemove;

    // details about currently displayed friend
    private Hashtable _friendDetails = null;
    private int _currentFriendDetails = 0;

    // has the friend list been requested?
    bool _friendListRequested = false;

    // has the friend list already been downloaded?
    bool _friendListDownloaded = false;

    // friend invites sent
    bool _invitedFriendListRequested = false;
    bool _invitedFriendListDownloaded = false;

    // details about particular friend
    UserIdentity _friendToGetDetailsFor = null;
    /// <summary>
    /// Requested is set by RequestFriendDetails and cleared when the read finishes. Ready is set on
    /// failure as well as success, so callers must check Failed after Ready becomes true.
    /// </summary>
    bool _friendDetailsRequested = false;
    bool _friendDetailsReady = false;
    bool _friendDetailsFailed = false;

    // finding new user by name
    string _nameOfUserToFind;
    /// <summary>
    /// Completed is set only when the search succeeds, even if nobody is found; on a connection
    /// error only Failed is set.
    /// </summary>
    bool _userSearchCompleted = false;
    bool _userSearchFailed = false;
    UserIdentity _userFoundByName = null;

    // friend invite
    bool _befriendingComplete = false;
    bool _befriendingFailed = false;
    bool _friendRemoveFailed = false;
    /// <summary>
    /// A non-null reply here is what makes Update start securing the friendship. The received
    /// invitation stored next to it is deleted on the server once the reply succeeds.
    /// </summary>
    Message _inviteResponceMessage = null;
    Message _inviteMessage = null;
    /// <summary>
    /// Set when sending an invitation fails; cleared again by the next RequestFriendInvite.
    /// </summary>
    bool _inviteFailed;

    // friend war stats
    bool _gettingCombatInfoDone = false;
    /// <summary>
    /// Done means scores are loaded, or that no query is needed because the player has no friends;
    /// Failed blocks further score queries until the retry branch in Update clears it.
    /// </summary>
    bool _gettingCombatInfoFailed = false;

    //-- UI Stuff ---
    public Action actionFriendListChanged;

    /// <summary>
    /// Tracking requests
    /// </summary>
    GameSpyObject.QueuedRequest _getFriendsQR;
    /// <summary>
    /// Each handle is read only while its matching waiting state is active; when the request
    /// finishes, Update casts its request object back to the concrete type to read the results.
    /// </summary>
    GameSpyObject.QueuedRequest _getSentFriendInvitesQR;
    GameSpyObject.QueuedRequest _readFriendDataQR;
    GameSpyObject.QueuedRequest _endFriendshipQR;
    GameSpyObject.QueuedRequest _findUserQR;
    GameSpyObject.QueuedRequest _sendMessageQR;
    GameSpyObject.QueuedRequest _responseQR;
    GameSpyObject.QueuedRequest _getCombatInfoRequest;

    /// <summary>
    /// Also read by GettingFriendCombatInfoFailed, so a failed friend list download triggers the
    /// timed retry in Update.
    /// </summary>
    bool _failedToGetFriends;
    bool _failedToGetFriendInvites = false;

	public FriendsManager()
	{
        // Update does nothing until Reset moves the manager to STATE_IDLE.
        _fmState = FMState.STATE_NOT_STARTED;
    }

    public void Reset()
    {
        // The owner is taken from the PVP data manager's own record only if every link in that
        // chain is non-null; otherwise the manager resets with a null owner.
        GameSpyObject Gs = GameSpyObject.Instance;
        if (Gs != null && Gs.PVPDataManager != null && Gs.PVPDataManager.OwnRecord != null)
        {
            Reset(Gs.PVPDataManager.OwnRecord.user);
        }
        else
        {
            Reset(null);
        }
    }

    public void Reset(UserIdentity user)
	{
        // Creates fresh empty lists and clears the flags. The friend details target, the pending
        // invitation reply and both gift collections are left as they are, so they carry over into
        // the new session.
        _ownerUser = user;
		_friends = new List<UserIdentity>();
		_invitedFriends = new List<Message>();
		_friendshipInvitationsToSend = new List<Message>();
		_friendsToRemove = new List<UserIdentity>();
    _friendsFightInfo = new List<ScoreRecord>();
		// An empty table, not null, so GetFriendDetails returns an empty table after Reset.
		_friendDetails = new Hashtable();
		_userFoundByName = null;

		_friendListRequested = false;
		_friendListDownloaded = false;
		
		// friend invites sent
		_invitedFriendListRequested = false;
		_invitedFriendListDownloaded = false;
		
		// finding new user by name
		_nameOfUserToFind = null;
		_userSearchCompleted = false;
		_userSearchFailed = false;
		
		// friend invite
		_befriendingComplete = false;
		_befriendingFailed = false;

        _failedToGetFriends = false;
        _failedToGetFriendInvites= false;

		_inviteFailed = false;
        _friendRemoveFailed = false;
        _friendDetailsFailed = false;

    _gettingCombatInfoFailed = false;
    _gettingCombatInfoDone = false;

    _friendListReloadTimer = 0;
    _numOfNewFriends = 0;

    // Forcing idle means any request still in flight is no longer polled; its handle simply stays
    // unused.
    _fmState = FMState.STATE_IDLE;
	}
	
	/************************************************************************
	 * Request friend list downloading
	 */
	public void RequestFriendListsDownload()
	{
        // Both downloads are only flagged here; Update starts them one at a time, friends first.
        RequestFriendListDownload();
        RequestInvitedFriendsListDownload();

        // Starting point for the FRIEND_REDOWNLOAD_TIMER interval that Update waits after a
        // failure before retrying.
        _friendListReloadTimer = UnityEngine.Time.realtimeSinceStartup;
	}

    public void RequestFriendListsDownloadNoInvites()
    {
      RequestFriendListDownload();
      _friendListReloadTimer = UnityEngine.Time.realtimeSinceStartup;
    }

    public bool IsFriendListDownloadedOrRequested()
    {
        // Also true after a failed download, because the failure path marks the list as
        // downloaded; this stops a second download from being queued.
        return _friendListRequested || _friendListDownloaded;
    }

    private void RequestFriendListDownload()
    {
        // The request is ignored unless the account's Authenticate_ProfileId is positive and no
        // download is pending or finished.
        if (GameSpyObject.GameSpy.account.Authenticate_ProfileId > 0 && !IsFriendListDownloadedOrRequested())
        {
            _friendListRequested = true;
        }
    }
	
	/************************************************************************
	 * check on success
	 */
	public bool IsFriendListReady()
	{
		// The failure paths also set both downloaded flags, so true here means both attempts
		// finished; FriendListDownloadSuccessful and GetInvitedFriendsSuccessful tell whether they
		// worked.
		return _friendListDownloaded && _invitedFriendListDownloaded;
	}

    public bool IsFriendListReadyNoInvites()
    {
      return _friendListDownloaded;
    }

    public bool FriendListDownloadSuccessful()
	{
        // Returns true before any attempt, so it only means something once the list is ready.
        return !_failedToGetFriends;
	}

    /************************************************************************
     * Gets the current friends
     */

    public UserIdentity[] GetFriends()
    {
      // Returns a copy, so changes to the array do not touch the stored list; null only before the
      // first Reset.
      if (_friends != null)
        return _friends.ToArray();

      return null;
    }

    /// <summary>
    /// Adds the friend by gamespyId only if not already present, and removes the first pending
    /// invite to that user. The score record is deduplicated separately. The new-friend counter
    /// rises and listeners are notified on every call, even a duplicate: if id 42 is already in
    /// _friends but has no score record, only the record is added, yet the count still goes up by
    /// one.
    /// </summary>
    public void AddFriend(ScoreRecord newFriend)
    {

      if (_friends.All(friend => friend.gamespyId != newFriend.user.gamespyId))
      {
        _friends.Add(newFriend.user);

        for (int i = 0; i < _invitedFriends.Count; ++i)
        {
          if (newFriend.user.gamespyId == _invitedFriends[i].correspondent.gamespyId)
          {
            _invitedFriends.RemoveAt(i);
            break;
          }
        }
      }

      if (_friendsFightInfo.All(friendinfo => friendinfo.user.gamespyId != newFriend.user.gamespyId))
        _friendsFightInfo.Add(newFriend);

      _numOfNewFriends++;

      if (actionFriendListChanged != null)
      {
        actionFriendListChanged();
      }

       

      // Passes the updated count to actionNewFriendAdded and refreshes the friend tab
      // notifications.
      ResetNumOfNewFriends();
    }
    
    private void RequestInvitedFriendsListDownload()
    {
        // flag the sent invites list for download
        if (GameSpyObject.GameSpy.account.Authenticate_ProfileId > 0 && !_invitedFriendListRequested && !_invitedFriendListDownloaded)
        {
            _invitedFriendListRequested = true;
        }
    }
	
	/************************************************************************
	 * Gets the users invited to become friends
	 */

	public UserIdentity[] GetInvitedToFriends()
	{
		if (_invitedFriends != null)
		{
			// Returns the correspondent of each pending invitation, in list order.
			UserIdentity[] ret = new UserIdentity[_invitedFriends.Count];
			for (int i=0; i<ret.Length; i++) 
			{
				ret[i] = _invitedFriends[i].correspondent;
			}
			return ret;
		}
		return null;
	}
	
	/************************************************************************
	 * check on success
	 */
	public bool GetInvitedFriendsSuccessful()
	{
        return !_failedToGetFriendInvites;
	}
    	
	/************************************************************************
	 * Get friend details
	 */
    public void RequestFriendDetails(UserIdentity friend)
	{
		// Replaces any earlier target. Update starts the read only when every job ahead of it in
		// the idle priority order is idle, and GetFriendDetails returns null until the read
		// finishes.
		_friendToGetDetailsFor = friend;
		_friendDetailsRequested = true;
		_friendDetailsReady = false;
		_friendDetailsFailed = false;
		_friendDetails = null;
	}

	
	public bool FriendDetailsReady()
	{
		return _friendDetailsReady;
	}
	
	public bool FriendDetailsRequestFailed()
	{
		return _friendDetailsFailed;
	}
	
	public Hashtable GetFriendDetails()
	{
		return _friendDetails;
	}
	
	/// <summary>
	/// Only clears the cached details; the state machine is left as it is.
	/// </summary>
	public void ToIdle() 
	{
        ClearFriendsDetails();
	}
	
	void ClearFriendsDetails()
	{
		_friendDetails = null;
	}
	
	/************************************************************************
	 * find user by name
	 */
	public void RequestFindUserByName(string nickname)
	{
		// A null or empty nickname never starts a search, because Update needs a non-empty name;
		// the completed and failed flags then both stay false.
		_nameOfUserToFind = nickname;
		_userSearchCompleted = false;
		_userSearchFailed = false;
		// Cleared because a successful search stores the found user's data in the same details
		// table.
		_friendDetails = null;
	}
	
	public bool UserSearchCompleted()
	{
		return _userSearchCompleted;
	}
	
	public bool ErrorDuringUserSearch()
	{
		return _userSearchFailed;
	}
	
	public UserIdentity GetUserFoundByName()
	{
		return _userFoundByName;
	}
	
	/************************************************************************
	 * send invitation to others to become friends
	 */
	public void RequestFriendInvite(UserIdentity user)
	{
		// Builds an "invite" message whose text carries the local leader card info, and adds it to
		// the send queue; Update sends queued invitations one at a time from the front.
		Hashtable _invitationMessage = new Hashtable();
		_invitationMessage.Add("message", "invite");
    _invitationMessage.Add("message_text", GameSpyUtils.GetLeaderCardInfoForInvite());
		_friendshipInvitationsToSend.Add(new Message(user, _invitationMessage));
		
		_inviteFailed = false;
	}

	public bool IsUserAFriend(UserIdentity user)
	{
		bool ret = false;
		// Linear scan of _friends only, matched by gamespyId; the string and int overloads also
		// check the score records.
		for (int i = 0; i < _friends.Count; ++i)
		{
			if (_friends[i].gamespyId == user.gamespyId)
			{
				ret = true;
				break;
			}
		}

		return ret;
	}

    public bool IsUserAFriend(string userName)
    {
        // Case-insensitive match on uniqueNick, done by upper-casing both sides; a match in either
        // the friend list or the score records counts.
        return ((_friends.Find(x => x.uniqueNick.ToUpper() == userName.ToUpper())) != null || (_friendsFightInfo.Find(x => x.user.uniqueNick.ToUpper() == userName.ToUpper())) != null);
    }

    public bool IsUserAFriend(int gamespyid)
    {
        return ((_friends.Find(x => x.gamespyId == gamespyid)) != null || (_friendsFightInfo.Find(x => x.user.gamespyId == gamespyid)) != null);
    }

	public bool AlreadySentInviteToUser(UserIdentity user)
	{
		// Checks pending sent invitations by gamespyId.
		return (_invitedFriends.Find(x => x.correspondent.gamespyId == user.gamespyId) != null);
	}
	
	public bool AlreadySentInviteToUser(String name)
	{
		return (_invitedFriends.Find(x => x.correspondent.uniqueNick.ToUpper() == name.ToUpper()) != null);
	}
    
    public bool FriendshipInvitesSent()
    {
        // False while an invitation is being sent, since the state is then not idle. A failed send
        // empties the queue, so this also returns true after a failure; check
        // FriendshipInviteFailed.
        return (_fmState == FMState.STATE_IDLE && (_friendshipInvitationsToSend == null || _friendshipInvitationsToSend.Count == 0));
    }
    
    public bool FriendshipInviteFailed()
    {
        return _inviteFailed;
    }

	/************************************************************************
	 * remove a friend
	 */
	public void RequestRemoveFriend(UserIdentity friendToRemove)
	{
		// Removals are processed front-first, one request per friend.
		_friendsToRemove.Add(friendToRemove);
        _friendRemoveFailed = false;
	}
	
	public bool IsRemovingFriend()
	{
		return _friendsToRemove.Count != 0;
	}
	
	public bool RemoveFriendComplete()
	{
		// A failed removal empties the whole queue, so this also turns true after a failure;
		// RemoveFriendFailed tells the two apart.
		return _friendsToRemove.Count == 0;
	}
	
	public bool RemoveFriendFailed()
	{
		return _friendRemoveFailed;
	}

	/************************************************************************
	 * secure a friendship when an invitation is received
	 */
	public void RequestBefriending(Message message)
	{
		// Ignores a null message or one with a negative recordId. It builds an "accept" reply,
		// carrying the local leader card info, addressed to the inviter. Only one reply can be
		// pending: a second call before Update sends it replaces the first.
		if (message != null && message.recordId >= 0) 
		{
			Hashtable _inviteTable = new Hashtable();
			_inviteTable.Add("message", "accept");
      _inviteTable.Add("message_text", GameSpyUtils.GetLeaderCardInfoForInvite());
			Message _invitationMessage = new Message(message.correspondent, _inviteTable);

			_inviteMessage = message;
            _inviteResponceMessage = _invitationMessage;
			_befriendingFailed = false;
			_befriendingComplete = false;
		}
	}
	
	public bool BefriendingComplete()
	{
		return _befriendingComplete;
	}
	
	public bool BefriendingFailed()
	{
		return _befriendingFailed;
	}

    public void OnGiftsInfoLoaded(object broadcastMessagesReceived)
    {
        // Replaces the set's contents with the ids parsed from the saved string.
        FillIdsCollection(_acceptedBroadcastGiftIds, (string)broadcastMessagesReceived);
    }

    public void GetGiftsInfo(out object broadcastMessagesReceived)
    {
        // Serializes the set as ids joined by semicolons in set enumeration order, for example {3,
        // 17} becomes "3;17"; an empty set gives an empty string.
        broadcastMessagesReceived = string.Join(";",
          _acceptedBroadcastGiftIds.Select(id => id.ToString()).ToArray());
    }

    public bool IsBroadcastGiftAlreadyAccepted(int messageId)
    {
        return _acceptedBroadcastGiftIds.Contains(messageId);
    }

    public void OnBroadcastGiftAccepted(int messageId)
    {
        _acceptedBroadcastGiftIds.Add(messageId);
    }

    public void OnNonBroadcastGiftAccepted(Message giftMessage)
    {
        _nonBroadcastGiftMessages.Add(giftMessage);
    }

    public bool IsNonBroadcastGiftAccepted(int messageId)
    {
        // Matches accepted gifts by recordId.
        return _nonBroadcastGiftMessages.Any(message => message.recordId == messageId);
    }

    public void DeleteNonBroadcastGiftMessages()
    {
        // Deletes the gifts on the server through MessageManager and then empties the local list;
        // does nothing when the list is empty.
        if (_nonBroadcastGiftMessages.Count > 0)
        {
            GameSpyObject.Instance.MessageManager.DeleteMessages(_nonBroadcastGiftMessages.ToArray());
            _nonBroadcastGiftMessages.Clear();
        }
    }

    /// <summary>
    /// Clears the set first, then keeps only the parts that parse as integers: "5;x;;9" gives {5,
    /// 9}, and an empty string splits into one empty part, leaving the set empty.
    /// </summary>
    private static void FillIdsCollection(HashSet<int> ids, string serializedValues)
    {
        ids.Clear();
        string[] idsSerialized = serializedValues.Split(';');
        foreach (var idSerialized in idsSerialized)
        {
            int id;
            if (int.TryParse(idSerialized, out id))
            {
                ids.Add(id);
            }
        }
    }
  /************************************************************************
	 * Called from within Gamespy coroutine
	 */
	public void Update()
	{
        // Each call does at most one step: it either starts one job from idle or polls the single
        // outstanding request.
        switch (_fmState)
        {
            case FMState.STATE_IDLE:
                {
                    // Idle priority order: friend list, sent invites, user search, invitation
                    // sends, removals, friend details, securing a friendship, score query, then
                    // the timed retries. A job lower in the list waits until everything above it
                    // is done.
                    if (_friendListRequested && !_friendListDownloaded)
                    {
                        Helpers.LogToConsoleAndFileAsDev("FM: getting friends");
                        Helpers.LogToConsoleAndFileAsDev("GameManager.Instance.consts = " + GameManager.instance.multiplayerConsts);
                        // Downloads up to NUM_OF_FRIENDS_TO_DOWNLOAD friends with
                        // AUTO_RETRY_THEN_IGNORE; every other request here uses IGNORE, apart from
                        // the sent invites download.
                        GetFriendsRequest _getFriendsReq = new GetFriendsRequest(GameSpyObject.GameSpy, "friends_and", GameManager.instance.multiplayerConsts.NUM_OF_FRIENDS_TO_DOWNLOAD, _ownerUser);
                        _getFriendsQR = GameSpyObject.Instance.queueRequest(_getFriendsReq, GameSpyObject.FailureAction.AUTO_RETRY_THEN_IGNORE);

                        _fmState = FMState.STATE_GETTING_FRIENDS;
                    }
                    else if (_invitedFriendListRequested && !_invitedFriendListDownloaded)
                    {
                        Helpers.LogToConsoleAndFileAsDev("FM: getting sent invites");
                        GetSentFriendInvitesRequest _getSentInvRequest = new GetSentFriendInvitesRequest(GameSpyObject.GameSpy, "messages_and", new string[] { "message" }, _ownerUser, GameManager.instance.multiplayerConsts.NUMBER_OWN_INVITES_TO_DOWNLOAD);
                        _getSentFriendInvitesQR = GameSpyObject.Instance.queueRequest(_getSentInvRequest, GameSpyObject.FailureAction.AUTO_RETRY_THEN_IGNORE);

                        _fmState = FMState.STATE_GETTING_SENT_INVITES;
                    }
                    else if (_nameOfUserToFind != null && _nameOfUserToFind.Length > 0)
                    {
                        Helpers.LogToConsoleAndFileAsDev("FM: searching user");
                        FindUserByNickRequest _findUserReq = new FindUserByNickRequest(GameSpyObject.GameSpy, "player_data_and", _friendCombatInfoFields, _nameOfUserToFind, true, 1);
                        _findUserQR = GameSpyObject.Instance.queueRequest(_findUserReq, GameSpyObject.FailureAction.IGNORE);
                        // The nickname is cleared as soon as the search is queued, so the same
                        // search is not started again on the next idle pass.
                        _nameOfUserToFind = null;

                        _fmState = FMState.STATE_SEARCHING_USER;
                    }
                    else if (_friendshipInvitationsToSend.Count > 0)
                    {
                        // Only the front invitation is sent. It stays in the queue until the send
                        // succeeds, so the success branch can still read it.
                        Helpers.LogToConsoleAndFileAsDev("FM: sending invitation to " + _friendshipInvitationsToSend[0].correspondent.uniqueNick);
                        SendMessageRequest _sendMessageReq = new SendMessageRequest(GameSpyObject.GameSpy, "messages_and", _ownerUser, _friendshipInvitationsToSend[0]);
                        _sendMessageQR = GameSpyObject.Instance.queueRequest(_sendMessageReq, GameSpyObject.FailureAction.IGNORE);

                        _fmState = FMState.STATE_SENDING_INVITATION;
                    }
                    else if (_friendsToRemove.Count > 0)
                    {
                        Helpers.LogToConsoleAndFileAsDev("FM: removing friend " + _friendsToRemove[0].uniqueNick);

                        EndFriendshipRequest _endFriendshipReq = new EndFriendshipRequest(GameSpyObject.GameSpy, "friends_and", new UserIdentity[] { _ownerUser, _friendsToRemove[0] });
                        _endFriendshipQR = GameSpyObject.Instance.queueRequest(_endFriendshipReq, GameSpyObject.FailureAction.IGNORE);

                        _fmState = FMState.STATE_REMOVING_FRIEND;
                    }
                    else if (_friendDetailsRequested && !_friendDetailsReady)
                    {
                      Helpers.LogToConsoleAndFileAsDev("FM request get friend details from db");
                      ReadAlienSaveDataRequest _readFriendDataReq = new ReadAlienSaveDataRequest(GameSpyObject.GameSpy, "player_data_and", _friendCombatInfoFields, _friendToGetDetailsFor);
                      _readFriendDataQR = GameSpyObject.Instance.queueRequest(_readFriendDataReq, GameSpyObject.FailureAction.IGNORE);

                      _fmState = FMState.STATE_GETTING_FRIEND_DATA;
                    }
                    else if (_inviteResponceMessage != null)
                    {
                        Helpers.LogToConsoleAndFileAsDev("FM securing friendship");
                        RespondToFriendshipInvitationRequest _responseReq = new RespondToFriendshipInvitationRequest(GameSpyObject.GameSpy, "friends_and", _ownerUser, "messages_and", _inviteResponceMessage, true);
                        _responseQR = GameSpyObject.Instance.queueRequest(_responseReq, GameSpyObject.FailureAction.IGNORE);

                        _fmState = FMState.STATE_SECURING_FRIENDSHIP;
                    }
                    else if (_friendListDownloaded && _invitedFriendListDownloaded && _friends.Count > 0 && _friendsFightInfo.Count == 0 && !_gettingCombatInfoFailed)
                    {
                        QueryUserScoresRequest _combatInfoRequest = new QueryUserScoresRequest(GameSpyObject.GameSpy, "player_data_and", _friendCombatInfoFields, _friends.ToArray());
                        _getCombatInfoRequest = GameSpyObject.Instance.queueRequest(_combatInfoRequest, GameSpyObject.FailureAction.IGNORE);

                        _friendListReloadTimer = UnityEngine.Time.realtimeSinceStartup;

                        _fmState = FMState.STATE_GETTING_COMBAT_INFO;
                    }
                    else if ((GettingFriendCombatInfoFailed()) && _friendListReloadTimer != 0)
                    { //if friend list has failed, check timer and redownload
                        float timePassed = UnityEngine.Time.realtimeSinceStartup - _friendListReloadTimer;
                        if (timePassed > GameManager.instance.multiplayerConsts.FRIEND_REDOWNLOAD_TIMER)
                        {
                            _friendListRequested = false;
                            _friendListDownloaded = false;
                            _failedToGetFriends = false;
                            _gettingCombatInfoFailed = false;
                            _gettingCombatInfoDone = false;
                            RequestFriendListsDownload();

                            if (actionFriendListChanged != null)
                            {
                                actionFriendListChanged();
                            }
                        }
                    }
                    else if (_failedToGetFriendInvites)
                    {
                        // Measures from the shared timer, which is 0 after Reset, so the elapsed
                        // time is then the time since startup. The failure flag stays set until a
                        // download succeeds, so this retries once every interval.
                        float timePassed = UnityEngine.Time.realtimeSinceStartup - _friendListReloadTimer;
                        if (timePassed > GameManager.instance.multiplayerConsts.FRIEND_REDOWNLOAD_TIMER)
                        {
                            _invitedFriendListRequested = false;
                            _invitedFriendListDownloaded = false;
                            RequestInvitedFriendsListDownload();
                            _friendListReloadTimer = UnityEngine.Time.realtimeSinceStartup;
                        }
                    }

                    break;
                }
            case FMState.STATE_GETTING_FRIENDS:
                {
                    // Only these two results are handled; any other result keeps the manager
                    // waiting on the same request.
                    if (_getFriendsQR.finalResult == GameSpyObject.FinalResult.NON_CRITICAL_CONNECTION_ERROR)
                    {
                        // Marking the list as downloaded lets IsFriendListReady finish and lets
                        // the idle retry branch fire, because GettingFriendCombatInfoFailed
                        // includes this flag.
                        _failedToGetFriends = true;
                        _fmState = FMState.STATE_IDLE;
                        _friendListDownloaded = true;              // not true, but it will route us to the error state

                        if (actionFriendListChanged != null)
                        {
                            actionFriendListChanged();
                        }
                    }
                    else if (_getFriendsQR.finalResult == GameSpyObject.FinalResult.SUCCESS)
                    {
                        GetFriendsRequest req = (GetFriendsRequest)_getFriendsQR.request;

                        Helpers.LogToConsoleAndFileAsDev("FM: received " + (req.friends != null ? req.friends.Length : 0) + " friends");

                        // A null or empty result keeps the current list, which is the empty list
                        // created by Reset unless friends were added since.
                        if (req.friends != null)
                        {
                            if (req.friends.Length > 0)
                            {
                                _friends = new List<UserIdentity>(req.friends);
                            }
                        }
                        _friendListDownloaded = true;
                        _failedToGetFriends = false;
                        
                        // With no friends there is nothing to query, so scores count as done and
                        // FriendCombatInfoReady turns true without a request.
                        if ((_friends == null) || (_friends.Count == 0))
                        {
                            _gettingCombatInfoDone = true;
                        }
                        else
                        {
                            _gettingCombatInfoDone = false;
                        }

                        _fmState = FMState.STATE_IDLE;
                    }

                    break;
                }
            case FMState.STATE_GETTING_SENT_INVITES:
                {
                    if (_getSentFriendInvitesQR.finalResult == GameSpyObject.FinalResult.NON_CRITICAL_CONNECTION_ERROR)
                    {
                        // This flag drives the timed retry branch in the idle state.
                        _failedToGetFriendInvites = true;
                        _fmState = FMState.STATE_IDLE;
                        _invitedFriendListDownloaded = true;    // while it's not true, we don't want to block other requests

                    }
                    else if (_getSentFriendInvitesQR.finalResult == GameSpyObject.FinalResult.SUCCESS)
                    {
                        GetSentFriendInvitesRequest req = (GetSentFriendInvitesRequest)_getSentFriendInvitesQR.request;

                        Helpers.LogToConsoleAndFileAsDev("FM: received " + (req.messages != null ? req.messages.Length : 0) + " sent invites");

                        // The list is rebuilt from scratch. Messages with no creation time are
                        // skipped, and so is every message while server time is not ready, so the
                        // list then ends up empty. Expired invitations are collected and deleted
                        // on the server in one batch.
                        _invitedFriends = new List<Message>();

                        List<Message> messagesToDelete = new List<Message>();

                        if (req.messages != null && req.messages.Length > 0)
                        {
                            for (int i = 0; i < req.messages.Length; ++i)
                            {
                                DateTime dt = req.messages[i].creationTime;

                                if (dt == DateTime.MinValue || !GameSpyObject.Instance.GSTime.IsTimeReady())
                                    continue;

                                if (GameSpyObject.Instance.MessageManager.HasInvitationMessageExpired(req.messages[i]))
                                {
                                    messagesToDelete.Add(req.messages[i]);
                                }
                                else
                                {
                                    _invitedFriends.Add(req.messages[i]);
                                }
                            }
                        }

                        if (messagesToDelete.Count > 0)
                            GameSpyObject.Instance.MessageManager.DeleteMessages(messagesToDelete.ToArray());

                        _invitedFriendListDownloaded = true;
                        _failedToGetFriendInvites = false;
                        _fmState = FMState.STATE_IDLE;
                    }

                    break;
                }
            case FMState.STATE_SEARCHING_USER:
                {
                    if (_findUserQR.finalResult == GameSpyObject.FinalResult.NON_CRITICAL_CONNECTION_ERROR)
                    {
                        // On a connection error only Failed is set; UserSearchCompleted stays
                        // false.
                        _fmState = FMState.STATE_IDLE;
                        _userSearchFailed = true;
                    }
                    else if (_findUserQR.finalResult == GameSpyObject.FinalResult.SUCCESS)
                    {
                        FindUserByNickRequest req = (FindUserByNickRequest)_findUserQR.request;

                        // Takes only the first user found. That user's data row becomes the friend
                        // details table, so GetFriendDetails returns the found user's fields. If
                        // nobody is found, the user is null but the search still counts as
                        // completed.
                        if (req.UsersFound != null && req.UsersFound.Length > 0 && req.UsersFound[0] != null)
                        {
                            string level = req.data[0]["leader_id"].ToString();
                            Helpers.LogToConsoleAndFileAsDev("FM: found user with nick " + req.UsersFound[0].uniqueNick);
                            _userFoundByName = req.UsersFound[0];
                            _friendDetails = req.data[0];
                        }
                        else
                        {
                            _userFoundByName = null;
                        }

                        _fmState = FMState.STATE_IDLE;
                        _userSearchCompleted = true;
                    }

                    break;
                }
            case FMState.STATE_SENDING_INVITATION:
                {
                    if (_sendMessageQR.finalResult == GameSpyObject.FinalResult.NON_CRITICAL_CONNECTION_ERROR)
                    {
                        // A failed send drops every queued invitation, not only the one being
                        // sent.
                        _fmState = FMState.STATE_IDLE;
                        _inviteFailed = true;
                        _friendshipInvitationsToSend.Clear();
                    }
                    else if (_sendMessageQR.finalResult == GameSpyObject.FinalResult.SUCCESS)
                    {
                        Helpers.LogToConsoleAndFileAsDev("FM: invitation sent to " + _friendshipInvitationsToSend[0].correspondent.uniqueNick);
                        // After a successful send the invitation moves to the pending list, so
                        // AlreadySentInviteToUser finds it.
                        _invitedFriends.Add(_friendshipInvitationsToSend[0]);
                        _friendshipInvitationsToSend.RemoveAt(0);
                        _fmState = FMState.STATE_IDLE;
                    }

                    break;
                }
            case FMState.STATE_REMOVING_FRIEND:
                {
                    if (_endFriendshipQR.finalResult == GameSpyObject.FinalResult.NON_CRITICAL_CONNECTION_ERROR)
                    {
                        // A failed removal empties the whole queue.
                        _fmState = FMState.STATE_IDLE;
                        _friendRemoveFailed = true;
                        _friendsToRemove.Clear();
                    }
                    else if (_endFriendshipQR.finalResult == GameSpyObject.FinalResult.SUCCESS)
                    {
                        for (int i = 0; i < _friends.Count; ++i)
                        {
                            if (_friends[i].gamespyId == _friendsToRemove[0].gamespyId)
                            {
                                _friends.RemoveAt(i);
                            }
                        }

                        for (int i = 0; i < _friendsFightInfo.Count; ++i)
                        {
                            if (_friendsFightInfo[i].user.gamespyId == _friendsToRemove[0].gamespyId)
                            {
                                // ability_level defaults to 1 unless it is stored as an int;
                                // player_level and leader_id are cast directly for the analytics
                                // event.
                                var abilityLevel = 1;

                                if (_friendsFightInfo[i].scores.ContainsKey("ability_level") && _friendsFightInfo[i].scores["ability_level"].GetType() == typeof(int))
                                {
                                    abilityLevel = (int)_friendsFightInfo[i].scores["ability_level"];
                                }

                                GameAnalytics.FriendDeleted(GameManager.instance.profile.level, (int) _friendsFightInfo[i].scores["player_level"],
                                    (string)_friendsFightInfo[i].scores["leader_id"], abilityLevel);

                                _friendsFightInfo.RemoveAt(i);
                                // Only the first matching score record is removed.
                                break;
                            }
                        }

                        Helpers.LogToConsoleAndFileAsDev("FM: removed friend " + _friendsToRemove[0].uniqueNick);

                        // Also deletes any "accept" messages from the removed friend kept by
                        // MessageManager.
                        var messages = GameSpyObject.Instance.MessageManager.GetMessages();
                        for (int i = 0; i < messages.Count; ++i)
                        {
                            if (messages[i].correspondent.gamespyId == _friendsToRemove[0].gamespyId && (string)messages[i].messageParts["message"] == "accept")
                            {
                                GameSpyObject.Instance.MessageManager.DeleteMessage(messages[i]);
                                Helpers.LogToConsoleAndFileAsDev("removed 'invite accepted' message");
                            }
                        }

                        // The front entry is removed only after all the work above, because each
                        // step reads the user being removed from it.
                        _friendsToRemove.RemoveAt(0);
                        _fmState = FMState.STATE_IDLE;

                        if (actionFriendListChanged != null)
                        {
                            actionFriendListChanged();
                        }
                    }

                    break;
                }
            case FMState.STATE_GETTING_FRIEND_DATA:
                {
                    if (_readFriendDataQR.finalResult == GameSpyObject.FinalResult.NON_CRITICAL_CONNECTION_ERROR)
                    {
                        // Ready is set together with Failed, so a caller waiting for Ready stops
                        // waiting and then sees the failure.
                        _fmState = FMState.STATE_IDLE;
                        _friendDetailsFailed = true;
                        _friendDetailsReady = true;
                        _friendDetailsRequested = false;
                    }
                    else if (_readFriendDataQR.finalResult == GameSpyObject.FinalResult.SUCCESS)
                    {
                        ReadAlienSaveDataRequest req = (ReadAlienSaveDataRequest)_readFriendDataQR.request;
                        // The read's data table replaces the details, for GetFriendDetails to
                        // return.
                        _friendDetails = req.data;
                        _friendDetailsReady = true;
                        _friendDetailsRequested = false;
                        _fmState = FMState.STATE_IDLE;
                    }

                    break;
                }
            case FMState.STATE_SECURING_FRIENDSHIP:
                {
                    if (_responseQR.finalResult == GameSpyObject.FinalResult.NON_CRITICAL_CONNECTION_ERROR)
                    {
                        // On failure both Failed and Complete are set and the reply is dropped.
                        // The received invitation is not deleted, so it can be accepted again.
                        _fmState = FMState.STATE_IDLE;
                        _befriendingFailed = true;
                        _inviteResponceMessage = null;
                        _befriendingComplete = true;
                        _inviteMessage = null;
                    }
                    else if (_responseQR.finalResult == GameSpyObject.FinalResult.SUCCESS)
                    {
                        // For an "accept" reply the friend is built locally from the inviter's
                        // message instead of being downloaded again; otherwise the matching
                        // pending invitation is removed.
                        if ((string)_inviteResponceMessage.messageParts["message"] == "accept")
                        {
                            // Scans MessageManager's messages for the first one from the inviter
                            // and parses its message_text as leader card info. The parsed values
                            // become a score record, with record id -1 and last_update_time set to
                            // server time, which is added through AddFriend. If that text is empty
                            // the friend is not added locally, but the scan still stops there.
                            foreach (Message msg in GameSpyObject.Instance.MessageManager.GetMessages())
                            {
                                Helpers.LogToConsoleAndFileAsDev("invited corr=" + msg.correspondent.gamespyId + ", responce corr=" + _inviteResponceMessage.correspondent.gamespyId);
                                if (msg.correspondent.gamespyId == _inviteResponceMessage.correspondent.gamespyId)
                                {
                                    String cardInfo = (string)msg.messageParts["message_text"];
                                    if (cardInfo != null && cardInfo.Length > 0)
                                    {
                                        GameSpyUtils.PlayerPublicInfo pi = GameSpyUtils.ParsePublicInfo(cardInfo);

                                        Hashtable friendData = new Hashtable();
                                        friendData.Add("player_level", pi.playerLevel);
                                        friendData.Add("leader_id", pi.leaderCard);
                                        friendData.Add("leader_level", pi.leaderLevel);
                                        friendData.Add("ability_level", pi.abilityLevel);
                                        friendData.Add("last_update_time", GameSpyObject.Instance.GSTime.GetTime());

                                        ScoreRecord friend = new ScoreRecord(_inviteResponceMessage.correspondent, friendData, -1);
                                        AddFriend(friend);
                                    }

                                    break;
                                }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < _invitedFriends.Count; ++i)
                            {
                                if (_invitedFriends[i].correspondent.gamespyId == _inviteResponceMessage.correspondent.gamespyId)
                                {
                                    _invitedFriends.RemoveAt(i);
                                    break;
                                }
                            }
                        }

                        _inviteResponceMessage = null;
                        _befriendingComplete = true;
                        _fmState = FMState.STATE_IDLE;

                        // Once the reply succeeds, the received invitation is deleted on the
                        // server.
                        GameSpyObject.Instance.MessageManager.DeleteMessage(_inviteMessage);
                        _inviteMessage = null;

                        if (actionFriendListChanged != null)
                        {
                            actionFriendListChanged();
                        }
                    }

                    break;
                }
            case FMState.STATE_GETTING_COMBAT_INFO:
                {
                    if (_getCombatInfoRequest.finalResult == GameSpyObject.FinalResult.NON_CRITICAL_CONNECTION_ERROR)
                    {
                        // The score cache stays empty, and this flag lets the idle retry branch
                        // download everything again after the interval.
                        _gettingCombatInfoFailed = true;
                        _fmState = FMState.STATE_IDLE;

                        if (actionFriendListChanged != null)
                        {
                            actionFriendListChanged();
                        }
                    }
                    else if (_getCombatInfoRequest.finalResult == GameSpyObject.FinalResult.SUCCESS)
                    {
                        QueryUserScoresRequest req = (QueryUserScoresRequest)_getCombatInfoRequest.request;

                        // Appends the returned records. If the query returned none,
                        // RemoveFriendsWithoutRecords then empties the friend list as well, so an
                        // empty score result leaves no friends.
                        foreach (ScoreRecord record in req.scores)
                        {
                            _friendsFightInfo.Add(record);
                        }

                        RemoveFriendsWithoutRecords();

                        _gettingCombatInfoDone = true;
                        _gettingCombatInfoFailed = false;
                        _fmState = FMState.STATE_IDLE;

                        if (actionFriendListChanged != null)
                        {
                            actionFriendListChanged();
                        }
                    }

                    break;
                }
        }
	}
	
	public int GetNumberOfFriends()
	{
        // Returns the larger of the two list sizes, because a friend can be missing from one of
        // them: 5 friends and 4 score records give 5.
        return _friends.Count > _friendsFightInfo.Count ? _friends.Count : _friendsFightInfo.Count;
	}
	
	public bool MaxNumberOfFriendsReached(int playerLevel)
	{
		// True when no free slots remain; slots can also be negative when more friends are held
		// than allowed.
		return GetAvailableFriendSlots(playerLevel) <= 0;
	}

    public int GetNumberOfAllocatedSlots()
    {
        return GetNumberOfFriends();
    }
	
	public int GetAvailableFriendSlots(int playerLevel)
	{
        return GetAvailableFriendSlots(playerLevel, GameManager.instance.profile.NumberOfFriendSlotsPurchased);
	}

    public int GetAvailableFriendSlots(int playerLevel, int slotsPurchased)
    {
        // Maximum minus slots in use: a level allowance of 10 plus 2 purchased slots, with 4
        // friends held, gives 12 - 4 = 8 free slots.
        return GetMaxNumberOfFriends(playerLevel, slotsPurchased) - GetNumberOfAllocatedSlots();
    }
	
	public int GetMaxNumberOfFriends(int playerLevel)
	{
        return GetMaxNumberOfFriends(playerLevel, GameManager.instance.profile.NumberOfFriendSlotsPurchased);
	}

    public int GetMaxNumberOfFriends(int playerLevel, int slotsPurchased)
    {
        // The free slots from the level table are clamped to 0..MAX_NUM_OF_FRIENDS, and purchased
        // slots are added after the clamp: a table value of 25 with a cap of 20 and 3 purchased
        // gives 23.
        int maxNumOfFreeSlotsForCurrentLevel = UnityEngine.Mathf.Clamp(
          GameManager.instance.profile.GetLevelInfo(playerLevel).friends, 0, GameManager.instance.multiplayerConsts.MAX_NUM_OF_FRIENDS);
        return maxNumOfFreeSlotsForCurrentLevel + slotsPurchased;
    }
	
	public void CleanExpiredInvites()
	{
        if (_invitedFriends != null && _invitedFriends.Count > 0)
        {
            // Expired messages are collected first and removed after the loop so the index loop is
            // not disturbed. The array is sized for the worst case, and the unused null slots are
            // skipped during removal.
            Message[] messagesToDelete = new Message[_invitedFriends.Count];
            int deleteCnt = 0;

            for (int i = 0; i < _invitedFriends.Count; ++i)
            {
                // Only messages of type "invite" are checked for expiry; each expired one is
                // deleted on the server on its own.
                if ((string)_invitedFriends[i].messageParts["message"] == "invite" &&
                   GameSpyObject.Instance.MessageManager.HasInvitationMessageExpired(_invitedFriends[i]))
                {
                    GameSpyObject.Instance.MessageManager.DeleteMessage(_invitedFriends[i]);
                    messagesToDelete[deleteCnt] = _invitedFriends[i];
                    deleteCnt++;
                }
            }

            foreach (var message in messagesToDelete)
            {
                if (message != null)
                {
                    _invitedFriends.Remove(message);
                }
            }
        }
	}
	
    public bool FriendCombatInfoReady() 
    {
        // True only when scores are loaded or not needed, and the last score query did not fail.
        return _gettingCombatInfoDone && !_gettingCombatInfoFailed;
    }

    public bool GettingFriendCombatInfoFailed()
    {
        // Covers both a failed friend list download and a failed score query; the idle retry
        // branch uses this method.
        return _gettingCombatInfoFailed || _failedToGetFriends;
    }

    public List<ScoreRecord> GetFriendCombatInfo()
	{
		// Returns the cached list itself, not a copy, so later Update changes are visible through
		// it.
		return _friendsFightInfo;
	}

    /// <summary>
    /// Counts AddFriend calls since the last session reset; Reset and
    /// ResetNumOfNewFriendsThisSession set it back to 0.
    /// </summary>
    private int _numOfNewFriends = 0;

    public System.Action<int> actionNewFriendAdded;

    public int GetNumOfNewFriendsThisSession()
    {
        return _numOfNewFriends;
    }

    public void ResetNumOfNewFriendsThisSession()
    {
        _numOfNewFriends = 0;

        // Called after zeroing, so listeners receive 0 and the tab notifications refresh.
        ResetNumOfNewFriends();
    }

    public void ResetNumOfNewFriends()
    {
        //reset notice whenever we check friendlist window, or reset friends in session 
        if (actionNewFriendAdded != null)
        {
            // Passes the current count to the listener without changing it.
            actionNewFriendAdded(GetNumOfNewFriendsThisSession());
        }

        GameSpyObject.Instance.SetNumberOfFriendTabNotifications();
    }

    private void RemoveFriendsWithoutRecords()
    {
        // The friend list is cleared only when no score records exist at all.
        if (_friendsFightInfo.Count == 0)
            _friends.Clear();
    }
}
