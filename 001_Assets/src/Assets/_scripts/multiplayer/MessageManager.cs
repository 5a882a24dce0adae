/*
 * Keeps the player's server message box in step with the device through a state machine, and
 * Update must be called regularly to drive it. Callers queue work with RequestMessagesDownload,
 * DeleteMessages, MarkAsRead and RequestMessageSend. On each idle tick Update starts at most one
 * request, trying dismissals first, then read marks, then a download, then sending, and later
 * merges the finished request's result into the local lists. A download rebuilds the inbox from
 * placeholder messages made on the device plus the fetched ones, handles invites, invite answers
 * and broadcasts, and then asks the server how many new coop messages exist. Placeholders carry
 * record ids below -1 and change only in memory. Most changes to the inbox end in
 * ResetNumOfNewMessages, which pushes the unread count to the subscriber and to the friend tab.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using Zenmetor.GameSpy;
using Zenmetor.Localization;

public class MessageManager {
	/// <summary>
	/// Update treats DOWNLOAD_COMPLETE, ERROR and NOT_STARTED like IDLE, so queued work can start
	/// from any of them. DOWNLOAD_COMPLETE otherwise lasts until DownloadAcknowledged is called.
	/// </summary>
	private enum MMState {
		MM_STATE_NOT_STARTED, 
		MM_STATE_GETTING_COOP_MESSAGES_NUMBERS, 
		MM_STATE_DOWNLOADING_MESSAGES, 
		MM_STATE_MARKING_MESSAGES_AS_READ, 
		MM_STATE_DELETING_MESSAGES, 
		MM_STATE_DOWNLOAD_COMPLETE, 
		MM_STATE_IDLE, 
		MM_STATE_ERROR, 
		MM_STATE_SENDING_MESSAGES
	}

	/// <summary>
	/// Inbox shown to the player: placeholders plus downloaded messages that are not coop messages.
	/// It is cleared and rebuilt on each successful download.
	/// </summary>
	private List<Message> _messages;
	private List<Message> _attackMessages;
	private List<Message> _coopMessages;
	/// <summary>
	/// Messages waiting for server dismissal; an entry leaves only when the server confirms its
	/// record id.
	/// </summary>
	private List<Message> _messagesToDelete;
	private List<Message> _messagesToMarkAsRead;
	/// <summary>
	/// Outgoing queue, sent one message per request, always from index 0.
	/// </summary>
	private List<Message> _messagesToSend;
	/// <summary>
	/// Accept and decline answers collected by SortMessages and drained by
	/// ProcessFriendshipMessages straight after.
	/// </summary>
	private List<Message> _inviteResponses;
	/// <summary>
	/// Messages made on the device. They survive downloads because SortMessages adds them back
	/// first.
	/// </summary>
	private List<Message> _localMessages;

	/// <summary>
	/// Handle of the request in flight for each kind of job; only the one that matches _mmState is
	/// read, and only after its finished flag is set.
	/// </summary>
	GameSpyObject.QueuedRequest _getMessagesQR;
	GameSpyObject.QueuedRequest _dismissMessagesQR;
	GameSpyObject.QueuedRequest _markAsReadQR;
	GameSpyObject.QueuedRequest _sendMessageQR;
	GameSpyObject.QueuedRequest _getNumOfAttackMsgQR;
	
	/// <summary>
	/// Set by RequestMessagesDownload, read by the idle branch of Update, and cleared when the
	/// download ends, whether it succeeded or failed.
	/// </summary>
	private bool _downloadRequested;
	/// <summary>
	/// Realtime seconds of the last finished download attempt, successful or not; the minimum
	/// interval is measured from here.
	/// </summary>
	private float _timeOfLastMessagesUpdate;
	private float _timeOfLastSessionCheck;

	/// <summary>
	/// Receives the number of unread inbox messages each time ResetNumOfNewMessages runs.
	/// </summary>
	public System.Action<int> actionNewMessagesNumberReceived;
	private string _errorString;

	/// <summary>
	/// Only coop messages created after this moment are counted; MinValue means no date filter is
	/// applied.
	/// </summary>
	private System.DateTime _coopMsgAckTime;
	/// <summary>
	/// New coop message counts keyed by type ("coop_friend", "coop_stranger"), replaced after each
	/// successful count query.
	/// </summary>
	private Dictionary<string, int> _coopMessagesNums;

	public MessageManager(){
		// Reset is where all lists are created, so the object is usable as soon as it is
		// constructed.
		Reset();
	}

	private MessageManager.MMState _mmState;

	public string ErrorString {
		get{ return _errorString; }
	}

	public System.DateTime CoopMsgAckTime {
		get{ return _coopMsgAckTime; }
		set{ _coopMsgAckTime = value; }
	}

	/// <summary>
	/// Drops every list and all pending work and returns to NOT_STARTED, so the next
	/// RequestMessagesDownload is accepted without waiting out the interval.
	/// </summary>
	public void Reset(){
		_mmState = MessageManager.MMState.MM_STATE_NOT_STARTED;
		_messages = new List<Message>();
		_attackMessages = new List<Message>();
		_coopMessages = new List<Message>();
		_messagesToDelete = new List<Message>();
		_messagesToSend = new List<Message>();
        _messagesToMarkAsRead = new List<Message>();
        _inviteResponses = new List<Message>();
		_downloadRequested = false;
		_errorString = null;
		_timeOfLastMessagesUpdate = 0;
		_coopMsgAckTime = System.DateTime.MinValue;
		_localMessages = new List<Message>();
	}

	public void RequestNetworkUpdates() {
		// A positive profile id means the account is authenticated; without one nothing is
		// requested.
		if(GameSpyObject.GameSpy.account.Authenticate_ProfileId > 0) {
			RequestMessagesDownload();
		}
	}

	public void RequestMessagesDownload() {
		// The player's own record is also needed, because the download and the count query are
		// made for its user.
		if(GameSpyObject.GameSpy.account.Authenticate_ProfileId > 0
        && GameSpyObject.Instance.PVPDataManager.OwnRecord != null) {
			// Seconds since the last download ended; e.g. if the last one ended at 100 s and it is
			// now 120 s, time is 20, and with an interval of 30 nothing is set.
			float time = Time.realtimeSinceStartup - _timeOfLastMessagesUpdate;

			// NOT_STARTED skips both the busy check and the interval check, so the first download
			// can always be requested.
			if(_mmState == MMState.MM_STATE_NOT_STARTED
			|| (!IsBusy() && time > GameManager.instance.multiplayerConsts.MESSAGES_UPDATE_MIN_INTERVAL)) {
				if(!_downloadRequested) {
					Helpers.LogToConsoleAndFileAsDev("MM: setting download");
					_downloadRequested = true;
				}
			}
		}
	}

	/// <summary>
	/// Each call looks at the one outstanding request. Depending on the state it keeps waiting,
	/// applies the request's result, or starts the next queued job.
	/// </summary>
	public void Update() {
		switch(_mmState) {
			case MessageManager.MMState.MM_STATE_DOWNLOADING_MESSAGES:
				// Nothing changes until the request finishes, so this branch simply waits across
				// frames.
				if(_getMessagesQR.finished) {
					Zenmetor.GameSpy.ReceiveMessagesRequest request = (Zenmetor.GameSpy.ReceiveMessagesRequest)_getMessagesQR.request;

					// A failed download leaves the lists as they were but still stamps the time,
					// so the next attempt waits the minimum interval.
					if(request.status == Zenmetor.GameSpy.Request.RequestStatus.Failure) {
                        _timeOfLastMessagesUpdate = Time.realtimeSinceStartup;
                        _downloadRequested = false;
                        _mmState = MessageManager.MMState.MM_STATE_IDLE;
					}
					else if(request.status == Zenmetor.GameSpy.Request.RequestStatus.Success) {
						Helpers.LogToConsoleAndFileAsDev("MM: messages download request complete, received " + request.messages.Length);
						// Order matters: SortMessages fills _inviteResponses and
						// ProcessFriendshipMessages consumes them. Both can queue deletions, which
						// the idle branch sends later.
						SortMessages(request.messages);
                        ProcessFriendshipMessages();
                        _timeOfLastMessagesUpdate = Time.realtimeSinceStartup;
                        _downloadRequested = false;
						GameSpyObject.Instance.FriendsManager.CleanExpiredInvites();
						ResetNumOfNewMessages();

						// With an acknowledgement time set, a created_at filter makes the query
						// count only coop messages newer than that time; otherwise the filter is
						// null.
						string coopMsgCreatedAt = null;
						if(CoopMsgAckTime.CompareTo(System.DateTime.MinValue) != 0) {
							coopMsgCreatedAt = "created_at>'" + CoopMsgAckTime.ToString(CultureInfo.InvariantCulture) + "'";
						}
						QueryNumberOfMessagesRequest getNumOfAttackMsgRequest = new QueryNumberOfMessagesRequest(GameSpyObject.GameSpy, "messages_and", GameSpyObject.Instance.PVPDataManager.OwnRecord.user, new string[] {"coop_friend", "coop_stranger"}, "message", coopMsgCreatedAt);
						_getNumOfAttackMsgQR = GameSpyObject.Instance.queueRequest(getNumOfAttackMsgRequest, GameSpyObject.FailureAction.IGNORE);
						_mmState = MessageManager.MMState.MM_STATE_GETTING_COOP_MESSAGES_NUMBERS;
					}
				}
				break;
			case MessageManager.MMState.MM_STATE_GETTING_COOP_MESSAGES_NUMBERS:
				// A failed count query keeps the previous counts. Either way the state moves to
				// DOWNLOAD_COMPLETE, which NewDownloadComplete reports.
				if (_getNumOfAttackMsgQR.finished) {
					QueryNumberOfMessagesRequest request = (QueryNumberOfMessagesRequest)_getNumOfAttackMsgQR.request;
					if(request.status == Zenmetor.GameSpy.Request.RequestStatus.Success) {
						_coopMessagesNums = request.MessageAmounts;
					}
					_mmState = MessageManager.MMState.MM_STATE_DOWNLOAD_COMPLETE;
				}
				break;
			case MessageManager.MMState.MM_STATE_DELETING_MESSAGES:
				if(_dismissMessagesQR.finished) {
					Zenmetor.GameSpy.DismissMessagesRequest request = (Zenmetor.GameSpy.DismissMessagesRequest)_dismissMessagesQR.request;
					if (request.status == Zenmetor.GameSpy.Request.RequestStatus.Failure) {
						Helpers.LogToConsoleAndFileAsDev("MM: can't delete message: " + request.failureCode);
						Helpers.LogToConsoleAndFileAsDev("MM: details: " + request.failureDetails);
						// The text is kept for ErrorString. RecordNotFound is not reported as a
						// network error, and on failure the whole pending set is dropped instead
						// of retried.
						_errorString = "Couldn't delete message";

						string eventLabel = "DismissMessage:" + request.failureCode + " (delete message)";
						if(request.failureCode != "RecordNotFound") {
							GameManager.instance.OnNonCriticalNetworkError(ErrorCodes.Code.MESSAGE_DELETE_FAILURE, request.failureCode, eventLabel);
						}
						_mmState = MessageManager.MMState.MM_STATE_IDLE;
						_messagesToDelete.Clear();
					}
					else if(request.status == Zenmetor.GameSpy.Request.RequestStatus.Success) {
						Helpers.LogToConsoleAndFileAsDev("MM: dismiss messages request complete");
						// Gathers the pending messages whose ids the server confirmed. The array
						// is sized to the pending count, and slots that stay unused remain null.
						int[] k = request.RecordIds;
						Message[] dismissed = new Message[_messagesToDelete.Count];
						int j = 0;
						for(int i = 0; i < k.Length; ++i) {
							for(int m = 0; m < _messagesToDelete.Count; ++m) {
								if(k[i] == _messagesToDelete[m].recordId) {
									dismissed[j] = _messagesToDelete[m];
									++j;
								}
							}
						}
						// BinarySearch only works on a list sorted by the same comparer, so this
						// sort has to come before the pruning loops.
						_messagesToDelete.Sort(new MessageComparerByRecordId());
						// Every pending message, confirmed or not, is removed from the local
						// lists. The --i keeps the index on the element that moves into the freed
						// slot.
						for(int i = 0; i < _messages.Count; ++i) {
							int a = _messagesToDelete.BinarySearch(_messages[i], new MessageComparerByRecordId());
							if(a >= 0) {
								_messages.RemoveAt(i);
								--i;
							}
						}
						for(int i = 0; i < _attackMessages.Count; ++i) {
							int a = _messagesToDelete.BinarySearch(_attackMessages[i], new MessageComparerByRecordId());
							if(a >= 0) {
								_attackMessages.RemoveAt(i);
								--i;
							}
						}
						for(int i = 0; i < _coopMessages.Count; ++i) {
							int a = _messagesToDelete.BinarySearch(_coopMessages[i], new MessageComparerByRecordId());
							if(a >= 0) {
								_coopMessages.RemoveAt(i);
								--i;
							}
						}
						// Only confirmed messages leave the queue, so any unconfirmed one makes
						// the idle branch send another dismiss request on a later tick.
						foreach(Message m in dismissed) {
							if(m != null) {
								_messagesToDelete.Remove(m);
							}
						}
						ResetNumOfNewMessages();
						_mmState = MessageManager.MMState.MM_STATE_IDLE;
					}
				}
				break;
			case MessageManager.MMState.MM_STATE_MARKING_MESSAGES_AS_READ:
				if(_markAsReadQR.finished) {
					Zenmetor.GameSpy.MarkMessagesAsReadRequest request = (Zenmetor.GameSpy.MarkMessagesAsReadRequest)_markAsReadQR.request;
					// Failure moves to ERROR, which HasErrorOccured reports and which Update still
					// treats as idle for later jobs. The pending marks are dropped.
					if (request.status == Zenmetor.GameSpy.Request.RequestStatus.Failure) {
						Helpers.LogToConsoleAndFileAsDev("MM: can't delete message: " + request.failureCode);
						Helpers.LogToConsoleAndFileAsDev("MM: details: " + request.failureDetails);
						_mmState = MessageManager.MMState.MM_STATE_ERROR;
						_messagesToMarkAsRead.Clear();
						string eventLabel = "MarkAsRead:" + request.failureCode;
						GameManager.instance.OnNonCriticalNetworkError(ErrorCodes.Code.MESSAGE_MARK_AS_READ_FAILURE, request.failureCode, eventLabel, Strings.GetString("IDS_TEXTS_NETWORK_ERROR_LOADING_SCREEN"));
					}
					else if(request.status == Zenmetor.GameSpy.Request.RequestStatus.Success) {
						Helpers.LogToConsoleAndFileAsDev("MM: marking as read request complete");
						Message[] marked = new Message[_messagesToMarkAsRead.Count];
						int j = 0;
						int[] ar = request.RecordIds;
						// Same confirmation matching as for deletion: unconfirmed messages stay
						// queued and go out again. MarkAsRead has already set their isRead flag
						// locally.
						for(int i = 0; i < ar.Length; ++i) {
							for(int m = 0; m < _messagesToMarkAsRead.Count; ++m) {
								if(ar[i] == _messagesToMarkAsRead[m].recordId) {
									marked[j] = _messagesToMarkAsRead[m];
									++j;
								}
							}
						}
						foreach(Message m in marked) {
							if(m != null) {
								_messagesToMarkAsRead.Remove(m);
							}
						}
						ResetNumOfNewMessages();
						_mmState = MessageManager.MMState.MM_STATE_IDLE;
					}
				}
				break;
			case MessageManager.MMState.MM_STATE_SENDING_MESSAGES:
				if (_sendMessageQR.finished) {
					Zenmetor.GameSpy.SendMessageRequest request = (Zenmetor.GameSpy.SendMessageRequest)_sendMessageQR.request;
					if (request.status == Zenmetor.GameSpy.Request.RequestStatus.Failure) {
						Helpers.LogToConsoleAndFileAsDev("MM: couldn't send message " + request.failureCode + "; " + request.failureDetails);
						// Send errors and timeouts keep the message at the head of the queue, so
						// the next idle tick sends it again; e.g. after a Timeout,
						// _messagesToSend[0] is still the same message. Any other failure drops
						// it.
						if (request.failureCode != "ErrorSendingRequest" && request.failureCode != "Timeout")
							_messagesToSend.RemoveAt(0);
						_mmState = MessageManager.MMState.MM_STATE_IDLE;
					}
					else if (request.status == Zenmetor.GameSpy.Request.RequestStatus.Success) {
						_messagesToSend.RemoveAt(0);
						_mmState = MessageManager.MMState.MM_STATE_IDLE;
					}
				}
				break;
			case MessageManager.MMState.MM_STATE_ERROR:
			case MessageManager.MMState.MM_STATE_NOT_STARTED:
			case MessageManager.MMState.MM_STATE_DOWNLOAD_COMPLETE:
			case MessageManager.MMState.MM_STATE_IDLE: 
				// Only one request starts per tick, in this order: dismissals, read marks,
				// download, sending. A requested download therefore waits until all pending
				// deletions and marks have been sent.
				if(_messagesToDelete != null && _messagesToDelete.Count > 0) {
					Helpers.LogToConsoleAndFileAsDev("MM: start dismissing");
					DismissMessagesRequest dismissRequest = new DismissMessagesRequest(GameSpyObject.GameSpy, "messages_and", _messagesToDelete.ToArray());
					_dismissMessagesQR = GameSpyObject.Instance.queueRequest(dismissRequest, GameSpyObject.FailureAction.IGNORE);
					_mmState = MessageManager.MMState.MM_STATE_DELETING_MESSAGES;
				} else if(_messagesToMarkAsRead != null && _messagesToMarkAsRead.Count > 0) {
					Helpers.LogToConsoleAndFileAsDev("MM: start marking as read");
					MarkMessagesAsReadRequest markAsReadRequest = new MarkMessagesAsReadRequest(GameSpyObject.GameSpy, "messages_and", _messagesToMarkAsRead.ToArray());
					_markAsReadQR = GameSpyObject.Instance.queueRequest(markAsReadRequest, GameSpyObject.FailureAction.AUTO_RETRY_TNEN_RESTART);
					_mmState = MessageManager.MMState.MM_STATE_MARKING_MESSAGES_AS_READ;
				} else if(_downloadRequested) {
					Helpers.LogToConsoleAndFileAsDev("MM: start download");
					string[] returnFields = {"message", "message_text"};
			
					// Coop messages are left out of the download; they are only counted by the
					// follow-up query in GETTING_COOP_MESSAGES_NUMBERS.
					string filter = "message!='coop_friend' and message!='coop_stranger'";
					
					ReceiveMessagesRequest getMessagesRequest = new ReceiveMessagesRequest(GameSpyObject.GameSpy,
					"messages_and", returnFields, GameSpyObject.Instance.PVPDataManager.OwnRecord.user,
					GameManager.instance.multiplayerConsts.NUMBER_OF_MESSAGES_TO_DOWNLOAD, filter);
					_getMessagesQR = GameSpyObject.Instance.queueRequest(getMessagesRequest, GameSpyObject.FailureAction.IGNORE);

					_mmState = MessageManager.MMState.MM_STATE_DOWNLOADING_MESSAGES;
				} else if(_messagesToSend != null && _messagesToSend.Count > 0) {
					Helpers.LogToConsoleAndFileAsDev("MM: sending messages");
					// Only the head of the queue is sent. The SENDING_MESSAGES branch decides
					// whether it is removed when the request ends.
					SendMessageRequest sendMessageReq = new SendMessageRequest(GameSpyObject.GameSpy, "messages_and", GameSpyObject.Instance.PVPDataManager.OwnRecord.user, _messagesToSend[0]);
					_sendMessageQR = GameSpyObject.Instance.queueRequest(sendMessageReq, GameSpyObject.FailureAction.AUTO_RETRY_THEN_IGNORE);
					_mmState = MessageManager.MMState.MM_STATE_SENDING_MESSAGES;
				}
				break;
		}
	}

	/// <summary>
	/// Fills _messages and _coopMessages from _localMessages first and then from the downloaded
	/// batch, so placeholders come first in each list.
	/// </summary>
	private void SortMessages(Message[] unsortedMessages) {
		_messages.Clear();
        _attackMessages.Clear();
		_coopMessages.Clear();
		List<Message> expired = new List<Message>();

		foreach(Message m in _localMessages) {
			if(m.messageParts["message"].ToString() == "coop_stranger"
			|| m.messageParts["message"].ToString() == "coop_friend") {
				_coopMessages.Add(m);
			} else {
				_messages.Add(m);
			}
		}

        for(int i = 0; i < unsortedMessages.Length; i++) {
			// Coop types go to _coopMessages. Invites are checked before they are kept. Invite
			// answers are set aside. Broadcasts are filtered against the player's dismissed list.
			// Every other message goes to the inbox.
			if( ((string)unsortedMessages[i].messageParts["message"]) == "coop_friend"
			 || ((string)unsortedMessages[i].messageParts["message"]) == "coop_stranger") {
				_coopMessages.Add(unsortedMessages[i]);
			} else if(((string)unsortedMessages[i].messageParts["message"]) == "invite") {
				// Expired invitation messages are deleted automatically
				// Discard messages with invite type but without leader_id and/or leader level info
				System.DateTime creationTime = unsortedMessages[i].creationTime;
				// Such an invite is neither kept nor deleted, so the next download looks at it
				// again.
				if(creationTime == System.DateTime.MinValue || !GameSpyObject.Instance.GSTime.IsTimeReady()) {
					continue; // device clock not synced to network, cannot determine message expiration yet
				} else {
					bool inviteWithoutLeaderData = false;
					string messageText = (string)unsortedMessages[i].messageParts["message_text"];
					// Invites with empty text, or without a valid leader card in it, are handled
					// like expired ones and queued for dismissal.
					if (messageText == null || messageText.Length == 0) {
						inviteWithoutLeaderData = true;
					} else {
						GameSpyUtils.PlayerPublicInfo ppi = GameSpyUtils.ParsePublicInfo(messageText);
						if(string.IsNullOrEmpty(ppi.leaderCard) || !GameSpyUtils.IsValidLeaderCard(ppi.leaderCard)) {
							inviteWithoutLeaderData = true;
						}
					}

					if(HasInvitationMessageExpired(unsortedMessages[i]) || inviteWithoutLeaderData) {
						expired.Add(unsortedMessages[i]);
					} else {
						_messages.Add(unsortedMessages[i]);
					}
				}
			} else if(((string)unsortedMessages[i].messageParts["message"]) == "accept"
				   || ((string)unsortedMessages[i].messageParts["message"]) == "decline") {
				// Answers never reach the inbox; ProcessFriendshipMessages applies them and
				// deletes them.
				_inviteResponses.Add(unsortedMessages[i]);
            } else if (unsortedMessages[i].IsBroadcastMessage) {
                // Check if we ignored this message before
                string[] discardedMessages = GameManager.instance.profile.BroadcastMessagesDiscarded.Split(',');
                bool messageDiscarded = false;
                foreach (string item in discardedMessages) {
                    if (item.Trim().Equals(unsortedMessages[i].recordId.ToString())) {
                        messageDiscarded = true;
                        break;
                    }
                }

                if (!messageDiscarded) {
                    _messages.Add(unsortedMessages[i]);
                }
            } else {
				_messages.Add(unsortedMessages[i]);
			}
		}

		// Expired invites go through DeleteMessages, which queues them for the server because
		// downloaded ids are not below -1.
		if(expired.Count > 0) {
			DeleteMessages(expired.ToArray());
		}

		Helpers.LogToConsoleAndFileAsDev("MM: sorted messages: attacks " + _attackMessages.Count + ", other " + _messages.Count);
	}

	/// <summary>
	/// Each accept with non-empty text becomes a friend record built from the sender's public info;
	/// declines are only deleted.
	/// </summary>
	private void ProcessFriendshipMessages() {

		for(int i = 0; i < _inviteResponses.Count; ++i) {
			if((string)_inviteResponses[i].messageParts["message"] == "accept") {
				// update friend info
				string messageText = (string)_inviteResponses[i].messageParts["message_text"];
				if (messageText != null && messageText.Length > 0) {
					GameSpyUtils.PlayerPublicInfo ppi = GameSpyUtils.ParsePublicInfo(messageText);
					Dictionary<string, object> customFields = new Dictionary<string, object>();
					customFields.Add("player_level", ppi.playerLevel);
					customFields.Add("leader_id", ppi.leaderCard);
					customFields.Add("leader_level", ppi.leaderLevel);
					customFields.Add("ability_level", ppi.abilityLevel);
					customFields.Add("last_update_time", GameSpyObject.Instance.GSTime.GetTime());
					ScoreRecord r = new ScoreRecord(_inviteResponses[i].correspondent, customFields, -1);
					
					GameSpyObject.Instance.FriendsManager.AddFriend(r);
                    GameManager.instance.profile.recentPartners.UserStatusChanged(_inviteResponses[i].correspondent.uniqueNick);
				}
			}
		}

		// Every answer, accept or decline, is queued for dismissal. The list is then cleared so
		// the next download starts empty.
		DeleteMessages(_inviteResponses.ToArray());
		_inviteResponses.Clear();
	}

	/// <summary>
	/// Returns 0 in any state other than IDLE and DOWNLOAD_COMPLETE, including MARKING, which
	/// GetMessages does accept.
	/// </summary>
	public int GetNumberOfMessages() {
		if(_mmState == MMState.MM_STATE_IDLE 
		|| _mmState == MMState.MM_STATE_DOWNLOAD_COMPLETE
		) {
			return _messages.Count;
		}
		return 0;
	}

	public int GetNumberOfAttackMessages() {
		return _attackMessages.Count;
	}

	public int GetNumberOfCoopMessages() {
		return _coopMessages.Count;
	}

	/// <summary>
	/// Returns the live list, not a copy, in IDLE, DOWNLOAD_COMPLETE and MARKING; in any other
	/// state it returns null, so callers must check.
	/// </summary>
	public List<Message> GetMessages() {
		if(_mmState == MMState.MM_STATE_IDLE 
		|| _mmState == MMState.MM_STATE_DOWNLOAD_COMPLETE
		|| _mmState == MMState.MM_STATE_MARKING_MESSAGES_AS_READ
		) {
			return _messages;
		}
		return null;
	}

	public Message[] GetAttackMessages() {
		return _attackMessages.ToArray();
	}

	public Message[] GetCoopMessages() {
		return _coopMessages.ToArray();
	}

	public bool NewDownloadComplete() {
		return _mmState == MessageManager.MMState.MM_STATE_DOWNLOAD_COMPLETE;
	}

	/// <summary>
	/// Reads as (IDLE with no pending deletions) or NOT_STARTED or MARKING, because &amp;&amp;
	/// binds tighter than ||.
	/// </summary>
	public bool MessagesReady() {
		return _mmState == MMState.MM_STATE_IDLE && _messagesToDelete.Count == 0 
			|| _mmState == MMState.MM_STATE_NOT_STARTED 
			|| _mmState == MMState.MM_STATE_MARKING_MESSAGES_AS_READ;
	}

	/// <summary>
	/// Returns null outside IDLE and DOWNLOAD_COMPLETE; otherwise it returns unread attack messages
	/// followed by unread coop messages.
	/// </summary>
	public Message[] getUnreadPopupMessages() {
		Message[] unreadPopups = null;
		if(_mmState == MMState.MM_STATE_IDLE || _mmState == MMState.MM_STATE_DOWNLOAD_COMPLETE) {
			List<Message> unreadPopupsList = new List<Message>();
            for (int i = 0; i < _attackMessages.Count; i++) {
                if (!_attackMessages[i].isRead) {
                    unreadPopupsList.Add(_attackMessages[i]);
                } else {
                    // delete already seen but undismissed attack messages from people
                    // that have been added as friends since the attack message was sent
                    if (GameSpyObject.Instance.FriendsManager.IsUserAFriend(_attackMessages[i].correspondent.gamespyId)) {
                        // Deleting only queues the message, so _attackMessages is not changed
                        // while this loop walks it.
                        DeleteMessage(_attackMessages[i]);
                    }
                }
			}
            for(int i = 0; i < _coopMessages.Count; i++) {
				if(!_coopMessages[i].isRead) {
					unreadPopupsList.Add(_coopMessages[i]);
				}
			}
			unreadPopups = unreadPopupsList.ToArray();
		}
		return unreadPopups;
	}

	public void DownloadAcknowledged() {
		_mmState = MMState.MM_STATE_IDLE;
	}

	/// <summary>
	/// SENDING_MESSAGES is not counted as busy, so a download can be requested during a send; it
	/// starts once the send has ended.
	/// </summary>
	public bool IsBusy() {
		return _mmState == MMState.MM_STATE_DOWNLOADING_MESSAGES 
		    || _mmState == MMState.MM_STATE_DELETING_MESSAGES 
		    || _mmState == MMState.MM_STATE_MARKING_MESSAGES_AS_READ;
	}

	public void DeleteMessage(Message m) {
		DeleteMessages(new Message[]{m});
	}

	/// <summary>
	/// Null entries are skipped.
	/// </summary>
	public void DeleteMessages(Message[] mm) {
		for(int i = 0; i < mm.Length; ++i) {
			if(mm[i] != null) {
                // recordId is set to a number less than -1 for local placeholder messages
                if (mm[i].recordId < -1) {
                    // Placeholders exist only on the device, so they are removed from every list
                    // at once. Their ids come from Random.Next(-1000, -2), which gives -1000 to
                    // -3.
                    Message delMessage = _messages.Find(x => x.recordId == mm[i].recordId);
                    if (delMessage != null) {
                        _messages.Remove(delMessage);
                    }
                    delMessage = _coopMessages.Find(x => x.recordId == mm[i].recordId);
                    if (delMessage != null) {
                        _coopMessages.Remove(delMessage);
                    }
                    delMessage = _localMessages.Find(x => x.recordId == mm[i].recordId);
                    if (delMessage != null) {
                        _localMessages.Remove(delMessage);
                    }
                    GameSpyObject.Instance.MessageManager.ResetNumOfNewMessages();
                }else{
					// Downloaded messages are only queued here; Update sends the dismissal and
					// prunes the lists after the server confirms it.
					_messagesToDelete.Add(mm[i]);
				}
			}
		}
	}

	public void MarkAsRead(Message m) {
		MarkAsRead(new Message[]{m});
	}

	public void MarkAsRead(Message[] mm) {
        // A null or empty array returns before the unread count is pushed.
        if (mm == null || mm.Length == 0) {
            return;
        }
   
		for(int i = 0; i < mm.Length; ++i) {
			if(mm[i].recordId >= 0) {// do not try to mark messages that are not downloaded from backend(not recordId=-1)
				// Only inbox messages that are still unread get flagged and queued, so calling
				// this again for the same message does not queue it twice.
				int t = _messages.FindIndex(x => x.recordId == mm[i].recordId);
				if(t >= 0 && !_messages[t].isRead) {
					_messages[t].isRead = true;
					_messagesToMarkAsRead.Add(mm[i]);

					// The friend-request analytics event fires once, on an invite's first read.
					if((string)_messages[t].messageParts["message"] == "invite") {
						GameSpyUtils.PlayerPublicInfo ppi = GameSpyUtils.ParsePublicInfo((string)_messages[t].messageParts["message_text"]);
						GameAnalytics.FriendRequestReceived(GameManager.instance.profile.level, ppi.playerLevel, ppi.leaderCard, ppi.abilityLevel);
					}
				}
            }
        }
        ResetNumOfNewMessages();
    }

    /// <summary>
    /// Finds placeholders by sender nick rather than record id and sets the flag only in memory;
    /// only the first match in each list changes.
    /// </summary>
    public void MarkLocalMessageAsRead(Message m) {
        Message localMessage = _messages.Find(x => x.correspondent.uniqueNick == m.correspondent.uniqueNick);
        if (localMessage != null) {
            localMessage.isRead = true;
        }
        localMessage = _localMessages.Find(x => x.correspondent.uniqueNick == m.correspondent.uniqueNick);
        if (localMessage != null) {
            localMessage.isRead = true;
        }
        ResetNumOfNewMessages();
    }

	public void RequestMessageSend(Message m) {
		requestMessagesSend(new Message[]{m} );
	}

	/// <summary>
	/// Appends without checking for duplicates; the queue is sent in order, one message per
	/// request.
	/// </summary>
	public void requestMessagesSend(Message[] mm) {
		for(int i = 0; i < mm.Length; ++i) {
			_messagesToSend.Add(mm[i]);
		}
	}

	public bool HasErrorOccured() {
		return _mmState == MMState.MM_STATE_ERROR;
	}

	public bool DeletionDone() {
		// True only when nothing waits for dismissal and no dismiss request is in flight.
		return _messagesToDelete.Count == 0 && _mmState != MMState.MM_STATE_DELETING_MESSAGES;
	}

	public bool HasInvitationMessageExpired(Message m) {
		// E.g. created at 10:00 with a 48-hour limit, the invite expires at 10:00 two days later.
		System.DateTime inviteReqCreationTime = m.creationTime;
		if(inviteReqCreationTime == System.DateTime.MinValue) {
			return false; // clock is not set on the phone yet, cannot determine invite expiration yet
		}

		System.DateTime successorTime = inviteReqCreationTime.AddHours(GameManager.instance.multiplayerConsts.FRIEND_INVITE_REQUEST_EXPIRATION_HOURS);
		System.DateTime currentTime = GameSpyObject.Instance.GSTime.GetTime();
		// At exactly the expiry moment CompareTo returns 0, and the invite counts as expired.
		if (successorTime.CompareTo(currentTime) > 0) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Counts _messages only; the attack and coop lists are not included.
	/// </summary>
	public int GetNumberOfUnreadMessages() {
		int count = 0;
        foreach (Message m in _messages) {
            if (!m.isRead) {
                count ++;
            }
        }
		return count;
	}

	public void ResetNumOfNewMessages() {
        // Pushes the unread count only when a subscriber is attached; the friend tab update runs
        // either way.
        if (actionNewMessagesNumberReceived != null) {
            actionNewMessagesNumberReceived(GetNumberOfUnreadMessages());
        }

        // update number of friend tab notification
        GameSpyObject.Instance.SetNumberOfFriendTabNotifications();
    }

    public void DiscardBroadcastMessage(Message m) {
        // Adds the record id to the profile's comma-separated list unless it is already there;
        // e.g. "" becomes "57", and "57" becomes "57,90".
        string[] discardedMessages = GameManager.instance.profile.BroadcastMessagesDiscarded.Split(',');
        bool messageDiscarded = false;
        foreach (string item in discardedMessages) {
            if (item.Trim().Equals(m.recordId.ToString())) {
                messageDiscarded = true;
                break;
            }
        }

        if (!messageDiscarded) {
            if (string.IsNullOrEmpty(GameManager.instance.profile.BroadcastMessagesDiscarded)) {
                GameManager.instance.profile.BroadcastMessagesDiscarded = m.recordId.ToString();
            } else {
                GameManager.instance.profile.BroadcastMessagesDiscarded = string.Format("{0},{1}", GameManager.instance.profile.BroadcastMessagesDiscarded, m.recordId);
            }
        }

        // remove message from inbox
        _messages.Remove(_messages.Find(x => x.recordId == m.recordId));
    }

	public bool MessageNumsByTypeReady() {
		// True once either coop count is positive, so it stays false when there are no new coop
		// messages.
		return GetNumberOfCoopMessagesByType("coop_friend") > 0 || GetNumberOfCoopMessagesByType("coop_stranger") > 0;
	}

	public int GetNumberOfCoopMessagesByType(string type) {
		int count = 0;
		if(_coopMessagesNums != null && _coopMessagesNums.Count > 0 && _coopMessagesNums.ContainsKey(type)) {
			count = _coopMessagesNums[type];
		}
		return count;
	}

	public void AcknowledgeCoopMessages() {
		// Clearing the counts and stamping server time means the next count query only includes
		// coop messages created after this call; progress is then saved.
		if(_coopMessagesNums != null) {
			_coopMessagesNums.Clear();
		}
		_coopMsgAckTime = GameSpyObject.Instance.GSTime.GetTime();
		GameManager.instance.SaveProgress();
	}

	/// <summary>
	/// Exact, case-sensitive nick match against the invites in the inbox.
	/// </summary>
	public bool HaveInviteFromThisUser(string name) {
		bool result = false;
        foreach (Message m in _messages) {
			if(m.correspondent.uniqueNick.Equals(name) && (string)m.messageParts["message"] == "invite") {
				result = true;
				break;
			}
		}
		return result;
	}

	public void AddLocalMessage(string messageType) {
		// Builds a message that exists only on the device, from a -1 correspondent with a random
		// "FF_" nick.
		UserIdentity ui = new UserIdentity(-1, "FF_" + GameSpyUtils.GenerateRandomStringCharsAndNums(new System.Random(), 4));
		Dictionary<string, object> parts = new Dictionary<string, object>();
		parts.Add("message", messageType);
		if(messageType == "invite") {
			List<DataGangster> gangsters = GameManager.instance.database.GetItemListByType<DataGangster>();
			DataGangster gangster = gangsters[UnityEngine.Random.Range(0, gangsters.Count)];
			string id = gangster.id;
			// The upper bound of Next is exclusive, so the level is 1 to levelMax - 1; e.g.
			// levelMax 10 gives 1 to 9.
			int level = new System.Random().Next(1, gangster.levelMax);
			
			parts.Add("message_text", 
                "PL:" + GameManager.instance.profile.level 
			    + ";LC:" + id 
			    + ";LL:" + level 
			    + ";AL:" + 1);
        } else if (messageType == "coop_stranger") {
            parts.Add("message_text", string.Empty);
        }
		// Record id between -1000 and -3, which DeleteMessages treats as a placeholder and
		// MarkAsRead skips.
		Message message = new Message(ui, parts, new System.Random().Next(-1000, -2), false);
		message.isRead = false;
		message.delivered = false;
		message.creationTime = System.DateTime.Now; // local message, set desired creation time (probably nobody else but us will touch this message anyway)

		_localMessages.Add(message);

        // Coop placeholders are not put in _messages. They raise the count kept under the
        // coop_stranger key and reach _coopMessages when SortMessages next runs.
        if (messageType == "coop_stranger" || messageType == "coop_friend") {
            if(_coopMessagesNums == null) {
	            _coopMessagesNums = new Dictionary<string, int>();
            }

            if (_coopMessagesNums.ContainsKey("coop_stranger")) {
                _coopMessagesNums["coop_stranger"] = _coopMessagesNums["coop_stranger"] + 1;
            } else {
                _coopMessagesNums.Add("coop_stranger", 1);
            }
        } else {
            _messages.Add(message);
        }

        ResetNumOfNewMessages();
	}



    public void AddLocalTextMessage(string type, string title, string text) {
        AddLocalTextMessage(type,title, text, false);
    }

    public void AddLocalTextMessage(string type, string title, string text, bool isUniqueByType) {
        // With isUniqueByType, an existing inbox message of the same type blocks the new one.
        if (isUniqueByType && _messages.Find(x => x.messageParts["message"] as string == type) != null) {
            // don't add duplicate
            return;
        }
        UserIdentity ui = new UserIdentity(-1, "FF_" + GameSpyUtils.GenerateRandomStringCharsAndNums(new System.Random(), 4));
        Dictionary<string, object> parts = new Dictionary<string, object>();
        parts.Add("message", type);
        parts.Add("message_text", text);
        parts.Add("title", title);
        Message message = new Message(ui, parts, new System.Random().Next(-1000, -2), false);
        message.isRead = false;
        message.delivered = false;
        message.creationTime = System.DateTime.Now; // local message, set desired creation time (probably nobody else but us will touch this message anyway)

        _localMessages.Add(message);
        _messages.Add(message);

        ResetNumOfNewMessages();
    }

    public Message GetFirstMessageByType(string type) {
        return _messages.Find(x => x.messageParts["message"] as string == type);
    }

    /// <summary>
    /// Replaces the first entry in each list that has a matching correspondent and record id. With
    /// treatAsNew the message becomes unread until it is marked read again.
    /// </summary>
    public void UpdateMessage(Message edited, bool treatAsNew) {
        if (treatAsNew) { // message considered as unread again until it is marked read explicitly
            edited.isRead = false;
        }

        for (int i = 0; i < _messages.Count; i++) {
            if (_messages[i].correspondent == edited.correspondent && _messages[i].recordId == edited.recordId) {
                _messages[i] = edited;
                break;
            }
        }
        for (int i = 0; i < _localMessages.Count; i++) {
            if (_localMessages[i].correspondent == edited.correspondent && _localMessages[i].recordId == edited.recordId) {
                _localMessages[i] = edited;
                break;
            }
        }

        ResetNumOfNewMessages();
    }

    public void DeleteMessagesByType(string type) {
        // Removes every message of that type from both lists, in memory only. Nothing is sent to
        // the server, so downloaded messages of that type come back with the next download.
        bool found = false;
        do {
            found = false;
            Message message = _localMessages.Find(x => x.messageParts["message"] as string == type);
            if (message != null) {
                found = true;
                _localMessages.Remove(message);
            }
        } while (found);

        do {
            found = false;
            Message message = _messages.Find(x => x.messageParts["message"] as string == type);
            if (message != null) {
                found = true;
                _messages.Remove(message);
            }
        } while (found);

        ResetNumOfNewMessages();
    }
}
