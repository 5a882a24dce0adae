/*
 * Lists the player's inbox messages in an expandable scroll list and carries out accept and
 * decline actions on them, driving each network step through a state machine that Update polls
 * every frame. GetMessagesRecords starts a load. Deleting, accepting gifts or accepting friend
 * invites sets a waiting state behind a blocking wait indicator. Update returns to the showing
 * state once the message or friends manager reports completion or failure, then refreshes the
 * list. Accepting an invite runs in two phases: first it checks that the other player has a free
 * friend slot, then it sends the befriending request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Localization;
using UnityEngine;

public class PageMessages : ExpandedListController
{
    /// <summary>
    /// Only IDLE and SHOWING_MESSAGES allow a new message action; every other state means a request
    /// is still in flight.
    /// </summary>
    public enum MessageState
    {
        STATE_IDLE,
        STATE_GETTING_MESSAGES,
        STATE_SHOWING_MESSAGES,
        STATE_DELETING_MESSAGES,
        STATE_SECURING_FRIENDSHIP,
        STATE_CHECKING_USERS_AVAILABLE_FRIEND_SLOTS
    }

    public SpriteText textStandBy;

    /// <summary>
    /// Holds the filtered messages bound to the scroll list, indexed by row; the list is replaced
    /// on every RefreshScrollList.
    /// </summary>
    private List<Message> _messages;
    private MessageManager _messageManager;
    /// <summary>
    /// A separate friends manager is created for each invite acceptance to fetch the other player's
    /// friend list; it is cleared after a completed check.
    /// </summary>
    private FriendsManager _potentialFriendManager;
    /// <summary>
    /// The invite being accepted, kept across frames until the slot check finishes.
    /// </summary>
    private Message _currentSelectedMessage;
    private MessageState _messageState;
    /// <summary>
    /// The real time at which blocking loading began; 0 means no measurement is running.
    /// </summary>
    private float _blockingLoadingStart;

    private void Awake()
    {
        // The scroll list callbacks bind and release row views against _messages.
        scrollList.EventFillData = EventFillData;
        scrollList.EventFreeData = EventFreeData;

        CreateDescriptionWindow();
        _blockingLoadingStart = 0.0f;
    }

    private void Start()
    {
        // -1 means no row is expanded, so EventFillData shows every row collapsed.
        _expandedItemId = -1;
    }

    /// <summary>
    /// Clears the list, then switches to the getting state so Update waits for the message manager;
    /// _messages stays null until the first refresh.
    /// </summary>
    public void GetMessagesRecords()
    {
        scrollList.FreeItems();
        scrollList.Init(0);
        scrollList.ScrollToItemIndexInstantly(0);

        _messageManager = GameSpyObject.Instance.MessageManager;
        _messageState = MessageState.STATE_GETTING_MESSAGES;
        _messages = null;

        WindowManager.instance.ShowWaitIndicator(true, Utils.SetVectorY(WindowManager.instance.waitIndicator.transform.localPosition, 0f));

        textStandBy.Hide (true);
    }

    private void Update()
    {
        switch (_messageState)
        {
            case MessageState.STATE_GETTING_MESSAGES:
                // An error counts as finished, so the page leaves the wait indicator and refreshes
                // with whatever the manager holds.
                if (_messageManager.HasErrorOccured() || _messageManager.MessagesReady())
                {
                    RefreshScrollList();

                    _messageState = MessageState.STATE_SHOWING_MESSAGES;
                    WindowManager.instance.ShowWaitIndicatorAndBlockInput(false, Utils.SetVectorY(WindowManager.instance.waitIndicator.transform.localPosition, 0f));
                    BlockingLoadingStopped(true);
                }
                else if (_messageManager.NewDownloadComplete())
                {
                    // A newly finished download is acknowledged so the same completion is not
                    // handled again on the next frame.
                    _messageManager.DownloadAcknowledged();
                    RefreshScrollList();

                    _messageState = MessageState.STATE_SHOWING_MESSAGES;
                    WindowManager.instance.ShowWaitIndicatorAndBlockInput(false, Utils.SetVectorY(WindowManager.instance.waitIndicator.transform.localPosition, 0f));
                    BlockingLoadingStopped(true);
                }
                break;

            case MessageState.STATE_DELETING_MESSAGES:
                // Waits until the deletion is done and the manager again reports its messages
                // ready before refreshing.
                if (_messageManager.MessagesReady() && _messageManager.DeletionDone())
                {
                    RefreshScrollList();

                    _messageState = MessageState.STATE_SHOWING_MESSAGES;
                    WindowManager.instance.ShowWaitIndicatorAndBlockInput(false, Utils.SetVectorY(WindowManager.instance.waitIndicator.transform.localPosition, 0f));
                    BlockingLoadingStopped(true);
                }
                break;

            case MessageState.STATE_SHOWING_MESSAGES:
                // While messages are on screen, downloads that finish in the background are still
                // picked up and shown.
                if (_messageManager.NewDownloadComplete())
                {
                    _messageManager.DownloadAcknowledged();
                    RefreshScrollList();
                }
                break;

            case MessageState.STATE_SECURING_FRIENDSHIP:
                // On failure, a non-critical network error is reported and input is unblocked
                // without refreshing the list.
                if (GameSpyObject.Instance.FriendsManager.BefriendingFailed())
                {
                    GameManager.instance.OnNonCriticalNetworkError(
                            ErrorCodes.Code.PAGE_SECURING_FRIENDSHIP_FAILURE,
                            null,
                            null,
                            Zenmetor.Localization.Strings.GetString("IDS_TEXTS_NETWORK_ERROR_ACCEPT_FRIEND_REQUEST"));

                    _messageState = MessageState.STATE_SHOWING_MESSAGES;
                    WindowManager.instance.ShowWaitIndicatorAndBlockInput(false, Utils.SetVectorY(WindowManager.instance.waitIndicator.transform.localPosition, 0f));
                    BlockingLoadingStopped(true);
                }
                else
                {
                    // On success, the page waits for both the befriending and the deletion of the
                    // invite message to finish.
                    if (GameSpyObject.Instance.FriendsManager.BefriendingComplete() && _messageManager.DeletionDone())
                    {
                        RefreshScrollList();

                        _messageState = MessageState.STATE_SHOWING_MESSAGES;
                        WindowManager.instance.ShowWaitIndicatorAndBlockInput(false, Utils.SetVectorY(WindowManager.instance.waitIndicator.transform.localPosition, 0f));
                        BlockingLoadingStopped(true);
                    }
                }
                break;

            case MessageState.STATE_CHECKING_USERS_AVAILABLE_FRIEND_SLOTS:
                // This page ticks the per-invite manager each frame while the check runs.
                _potentialFriendManager.Update();
                // Proceeds only when the other player's friend list has loaded and their public
                // details have arrived, both without failure.
                if (_potentialFriendManager.IsFriendListReadyNoInvites() && _potentialFriendManager.FriendListDownloadSuccessful() && GameSpyObject.Instance.FriendsManager.FriendDetailsReady() && !GameSpyObject.Instance.FriendsManager.FriendDetailsRequestFailed())
                {
                    Dictionary<string, object> publicInfo = GameSpyObject.Instance.FriendsManager.GetFriendDetails();
                    if (publicInfo != null && publicInfo.ContainsKey("player_level") && publicInfo.ContainsKey("friend_slots_purchased"))
                    {
                        int otherPlayerExtraSlotsNumber = 0;
                        // A purchased-slot count of any type other than int is treated as 0.
                        if (publicInfo["friend_slots_purchased"].GetType() == typeof(int))
                        {
                            otherPlayerExtraSlotsNumber = (int)publicInfo["friend_slots_purchased"];
                        }

                        // The other player's free slots come from their level and purchased slots;
                        // a result above 0 lets the acceptance continue.
                        if (_potentialFriendManager.GetAvailableFriendSlots((int)publicInfo["player_level"], otherPlayerExtraSlotsNumber) > 0)
                        {
                            // The state goes back to SHOWING before PerformMessageAction, because
                            // that method ignores calls in any other state. The callback then
                            // moves to SECURING_FRIENDSHIP, and the wait indicator stays up across
                            // both phases.
                            _messageState = MessageState.STATE_SHOWING_MESSAGES;
                            PerformMessageAction(_currentSelectedMessage.recordId, (message) =>
                            {
                                GameSpyUtils.PlayerPublicInfo publicInfoParsed = GameSpyUtils.ParsePublicInfo((string)message.messageParts["message_text"]);
                                GameAnalytics.FriendRequestAccepted(GameManager.instance.profile.level, publicInfoParsed.playerLevel, publicInfoParsed.leaderCard, publicInfoParsed.abilityLevel);
                                GameSpyObject.Instance.FriendsManager.RequestBefriending(message);
                                _messageState = MessageState.STATE_SECURING_FRIENDSHIP;
                            });
                        }
                        else
                        {
                            // When the other player has no free slot, a popup explains this and
                            // input is unblocked.
                            WindowManager.instance.ShowSimplePopup().Init(string.Empty,
                                Strings.GetString("IDS_TEXTS_OTHER_USER_FRIENDS_LIMIT_REACHED"),
                                Strings.GetString("IDS_TEXTS_BTN_OK"),
                                null);
                            _messageState = MessageState.STATE_SHOWING_MESSAGES;
                            WindowManager.instance.ShowWaitIndicatorAndBlockInput(false, Utils.SetVectorY(WindowManager.instance.waitIndicator.transform.localPosition, 0f));
                            BlockingLoadingStopped(true);
                        }
                    }
                    else
                    {
                        // Missing level or purchased-slot keys are reported to the player as a
                        // network error.
                        WindowManager.instance.ShowSimplePopup().Init(string.Empty,
                            Strings.GetString("IDS_TEXTS_NETWORK_ERROR_ACCEPT_FRIEND_REQUEST"),
                            Strings.GetString("IDS_TEXTS_BTN_OK"),
                            null);
                        _messageState = MessageState.STATE_SHOWING_MESSAGES;
                        WindowManager.instance.ShowWaitIndicatorAndBlockInput(false, Utils.SetVectorY(WindowManager.instance.waitIndicator.transform.localPosition, 0f));
                        BlockingLoadingStopped(true);
                    }

                    _potentialFriendManager = null; // free the FriendsManager.
                }
                else if (!_potentialFriendManager.FriendListDownloadSuccessful() || GameSpyObject.Instance.FriendsManager.FriendDetailsRequestFailed())
                {
                    // If either download fails, the check ends with a network error popup.
                    WindowManager.instance.ShowSimplePopup().Init(string.Empty,
                        Strings.GetString("IDS_TEXTS_NETWORK_ERROR_ACCEPT_FRIEND_REQUEST"),
                        Strings.GetString("IDS_TEXTS_BTN_OK"),
                        null);
                    _messageState = MessageState.STATE_SHOWING_MESSAGES;
                    WindowManager.instance.ShowWaitIndicatorAndBlockInput(false, Utils.SetVectorY(WindowManager.instance.waitIndicator.transform.localPosition, 0f));
                    BlockingLoadingStopped(true);
                }
                break;
        }
    }

    /// <summary>
    /// Finds the message by record id in the shown list, asks the manager to delete it, and waits
    /// in DELETING_MESSAGES. When nothing matches, only a log line is written and the state is left
    /// unchanged.
    /// </summary>
    public void DiscardMessage(Message message)
    {
        for (int i = 0; i < _messages.Count; i++)
        {
            Helpers.LogToConsoleAndFileAsDev("deleting message " + i);
            if (_messages[i].recordId == message.recordId)
            {
                Helpers.LogToConsoleAndFileAsDev("found message to discard");
                _messageManager.DeleteMessage(_messages[i]);
                _messageState = MessageState.STATE_DELETING_MESSAGES;
                WindowManager.instance.ShowWaitIndicatorAndBlockInput(true, Utils.SetVectorY(WindowManager.instance.waitIndicator.transform.localPosition, 0f));
                BlockingLoadingStarted();
                return;
            }
        }
        Helpers.LogToConsoleAndFileAsDev("couldn't find message to discard");
    }

    public void CloseMessage(Message message)
    {
        Helpers.LogToConsoleAndFileAsDev("CloseMessage called");
    }

    protected override void RefreshScrollList()
    {
        // A null list from the manager is treated as empty, and already accepted gifts are
        // filtered out before the row count is set.
        _messages = (GameSpyObject.Instance.MessageManager.GetMessages() ?? new List<Message>())
            .Where((message) => MessageMustBeShown(message))
            .ToList();

        scrollList.Init(_messages.Count);

        base.RefreshScrollList();

        // An empty result shows the no-messages text in place of the list.
        if (_messages.Count == 0)
        {
            textStandBy.Hide (false);
            textStandBy.Text = Strings.GetString ("IDS_TEXTS_NO_MESSAGES");
        }
        else
        {
            textStandBy.gameObject.SetActiveRecursively (false);
        }
    }

    /// <summary>
    /// Broadcast and direct messages are checked against different acceptance lookups in the
    /// friends manager; a message stays visible until its gift is marked accepted.
    /// </summary>
    private static bool MessageMustBeShown(Message message)
    {
        FriendsManager friendsManager = GameSpyObject.Instance.FriendsManager;

        if (message.IsBroadcastMessage)
        {
            return !friendsManager.IsBroadcastGiftAlreadyAccepted(message.recordId);
        }
        else
        {
            return !friendsManager.IsNonBroadcastGiftAccepted(message.recordId);
        }
    }

    /// <summary>
    /// Binds the row at this index to the message at the same index in _messages, and marks it
    /// expanded when the index matches _expandedItemId.
    /// </summary>
    private void EventFillData(IUIObject container, int index)
    {
        ILMessage content = container.gameObject.GetComponent<ILMessage>();
        content.SetData(_messages[index], index, (index == _expandedItemId));
        content.actionExpand = ExpandItem;
    }

    private void EventFreeData(IUIObject container, int index)
    {
        ILMessage content = container.gameObject.GetComponent<ILMessage>();
        content.ReleaseData();
    }

    /// <summary>
    /// Opens the description window for a row and wires its accept button by the message's
    /// "message" part. Gifts accept through GiftMessageActionAccept, invites through
    /// MessageActionAcceptInvite, and plain text messages use decline as accept, so both buttons
    /// delete the message. Any other type gets no accept action here. Returns the window's back
    /// height.
    /// </summary>
    protected override float ShowWindowDescription(int index)
    {
        _descriptionWindow.SetActiveRecursively(true);
        WindowMessageDescription description = WindowManager.instance.ShowWindow<WindowMessageDescription>(windowDescriptionPrefab);
        Message message = _messages[index];
        description.SetData(message);
        description.actionClose = ShrinkItem;
        description.actionClose += RefreshScrollList; // RefreshScrollList to update the state of the accept button(for levelup) after opening the wallet for example
        description.actionDeclineMessages = MessageActionDecline;

        string messageType = (string)message.messageParts["message"];
        if (messageType == "gift")
        {
            description.actionAcceptMessages = GiftMessageActionAccept;
        }
        else if (messageType == "invite")
        {
            description.actionAcceptMessages = MessageActionAcceptInvite;
        }
        else if (messageType == "text_message")
        {
            description.actionAcceptMessages = MessageActionDecline;
        }

        return description.backHeight;
    }

    /// <summary>
    /// The id is not used; the page collapses the open item and rebuilds the whole list.
    /// </summary>
    public void UpdateMessages(int messageid)
    {
        ShrinkItem();
        RefreshScrollList();
    }

    /// <summary>
    /// Grants the money reward only when the gift text parses to one, then removes the message.
    /// Broadcast messages go through the manager's broadcast discard; others go through
    /// DiscardMessage, which blocks input until the deletion completes.
    /// </summary>
    private void GiftMessageActionAccept(int messageid)
    {
        PerformMessageAction(messageid, (message) =>
        {
            if (GameSpyUtils.GetMoneyReward((string)message.messageParts["message_text"]) != null)
            {
                GameManager.instance.profile.AcceptGift(message);
            }

            if (message.IsBroadcastMessage)
            {
                GameSpyObject.Instance.MessageManager.DiscardBroadcastMessage(message);
            }
            else
            {
                DiscardMessage(message);
            }
            // Progress is saved immediately after granting the reward and removing the message.
            GameManager.instance.SaveProgressImmediately();
            ShrinkItem();
            RefreshScrollList();
        });
    }

    private void MessageActionAcceptInvite(int messageid)
    {
        // The player's own friend limit, which depends on profile level, is checked before any
        // network request is made.
        if (!GameSpyObject.Instance.FriendsManager.MaxNumberOfFriendsReached(GameManager.instance.profile.level))
        {
            foreach (var message in _messages)
            {
                if (message.recordId == messageid)
                {
                    // Two requests start together: the other player's public details through the
                    // shared friends manager, and their friend list through a new one. Both are
                    // awaited in STATE_CHECKING_USERS_AVAILABLE_FRIEND_SLOTS.
                    GameSpyObject.Instance.FriendsManager.RequestFriendDetails(message.correspondent);

                    //we'll use a new friends manager to get up to date informations.
                    _potentialFriendManager = new FriendsManager();
                    _potentialFriendManager.Reset(message.correspondent);
                    _potentialFriendManager.RequestFriendListsDownloadNoInvites();
                    _messageState = MessageState.STATE_CHECKING_USERS_AVAILABLE_FRIEND_SLOTS;
                    _currentSelectedMessage = message;
                    WindowManager.instance.ShowWaitIndicatorAndBlockInput(true);
                    BlockingLoadingStarted();
                    ShrinkItem();
                } // internal if
            } // foreach
        } // if number of friends not reached
        else
        {
            WindowManager.instance.ShowSimplePopup().Init(string.Empty,
                Strings.GetString("IDS_TEXTS_FRIENDS_LIMIT_REACHED"),
                Strings.GetString("IDS_TEXTS_BTN_OK"),
                null);
        }
    }

    private void MessageActionAcceptGift(int messageid)
    {

        foreach (var message in _messages)
        {
            if (message.recordId == messageid)
            {
            }
        }
    }

    /// <summary>
    /// Declining deletes the message and waits in DELETING_MESSAGES; for invites, the sender's
    /// parsed level, leader card and ability level are first reported to analytics.
    /// </summary>
    private void MessageActionDecline(int messageid)
    {
        PerformMessageAction(messageid, (message) =>
        {
            if ((string)message.messageParts["message"] == "invite")
            {
                GameSpyUtils.PlayerPublicInfo publicInfoParsed = GameSpyUtils.ParsePublicInfo((string)message.messageParts["message_text"]);
                GameAnalytics.FriendRequestDeclined(GameManager.instance.profile.level, publicInfoParsed.playerLevel, publicInfoParsed.leaderCard, publicInfoParsed.abilityLevel);
            }
            GameSpyObject.Instance.MessageManager.DeleteMessage(message);
            _messageState = MessageState.STATE_DELETING_MESSAGES;
            WindowManager.instance.ShowWaitIndicatorAndBlockInput(true, Utils.SetVectorY(WindowManager.instance.waitIndicator.transform.localPosition, 0f));
            BlockingLoadingStarted();
            ShrinkItem();
        });
    }

    /// <summary>
    /// Ignores the request while another operation is in progress; otherwise runs onAction for each
    /// shown message with a matching record id.
    /// </summary>
    private void PerformMessageAction(int messageid, Action<Message> onAction)
    {
        if (_messageState == MessageState.STATE_IDLE || _messageState == MessageState.STATE_SHOWING_MESSAGES)
        {
            foreach (var message in _messages)
            {
                if (message.recordId == messageid)
                {
                    onAction(message);
                }
            }
        }
    }

    /// <summary>
    /// Only the first start is recorded, so chained phases such as the invite check followed by
    /// befriending are timed as one blocking period.
    /// </summary>
    private void BlockingLoadingStarted()
    {
        if (_blockingLoadingStart == 0.0f)
        {
            _blockingLoadingStart = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// When asked to report and a start was recorded, sends the elapsed real time; for example, a
    /// start at 12.5 s and a stop at 15.0 s reports 2.5 s. The start is always cleared afterwards.
    /// Stopping without a recorded start, as after GetMessagesRecords, reports nothing.
    /// </summary>
    private void BlockingLoadingStopped(bool report)
    {
        if (report && _blockingLoadingStart != 0.0f)
        {
            GameAnalytics.BlockingLoadingScreenDuration("MANAGING_MESSAGES", Time.realtimeSinceStartup - _blockingLoadingStart, GameManager.instance.profile.level);
        }

        _blockingLoadingStart = 0.0f;
    }
}
