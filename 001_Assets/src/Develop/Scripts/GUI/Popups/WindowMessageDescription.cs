/*
 * Shows one inbox message and sets up its buttons by message type. SetData marks the message read,
 * then branches on the "message" part. Invites show the sender's leader card and level with accept
 * and decline. Gifts list their text and any hard or soft reward. Text messages offer discard, and
 * event announcements open the event details. Accept and decline close the window, pass the record
 * id to the owner's callbacks, and log an analytics event for invites. Update only acts in
 * STATE_SECURING_FRIENDSHIP, and SetData sets STATE_SHOWING_MESSAGE.
 */
using UnityEngine;
using Zenmetor.Localization;

public class WindowMessageDescription : WindowExpandedDescription
{
    public SlicedButtonView buttonPos;
    public SlicedButtonView buttonNeg;
    public SpriteText textTitle, textDescription, textTime, textFriendLevel;

    public GameObject pvtGangsterParams;
    public GameObject pvtCard;
    public GangsterParams gangsterParamsPrefab;

    /// <summary>
    /// The message last passed to SetData. The button handlers read its type, record id and
    /// correspondent.
    /// </summary>
    private Message _message;

    /// <summary>
    /// Owner callbacks that receive the message record id. Each handler does its follow-up work
    /// only when its callback is set.
    /// </summary>
    public System.Action<int> actionAcceptMessages;
    public System.Action<int> actionDeclineMessages;

    /// <summary>
    /// Only STATE_SECURING_FRIENDSHIP makes Update call BefriendingComplete, and it does so every
    /// frame.
    /// </summary>
    private enum MessageViewState
    {
        STATE_SHOWING_MESSAGE,
        STATE_SECURING_FRIENDSHIP,
    }
    private MessageViewState _messageViewState;

    private GangsterParams _gangsterParams;
    private CardGangsterView _cardView;
    
    /// <summary>
    /// The params view and card view are created once here and refilled by each SetData call.
    /// </summary>
    void Awake()
    {
        _gangsterParams = CreatePrefab<GangsterParams>(gangsterParamsPrefab, pvtGangsterParams.transform);
        _cardView = CreatePrefab<CardGangsterView>("CardGangsterView", pvtCard.transform);
    }

    public void SetData(Message message)
    {
        _message = message;

        string messageType = (string)_message.messageParts["message"];

        // Messages with a correspondent are marked through MarkAsRead. Event announcements are
        // also marked through the local-message path.
        if (message.correspondent != null)
        {
            GameSpyObject.Instance.MessageManager.MarkAsRead(message);
        }

        if ((_message.messageParts["message"] as string) == "event_announcement")
        {
            GameSpyObject.Instance.MessageManager.MarkLocalMessageAsRead(message);
        }

        // The card, params and friend-level views show only for invites. The description is shown
        // here and hidden again in the invite branch.
        pvtCard.SetActiveRecursively(messageType == "invite");
        pvtGangsterParams.SetActiveRecursively(messageType == "invite");
        textFriendLevel.gameObject.SetActiveRecursively(messageType == "invite");

        textDescription.gameObject.SetActiveRecursively(true);

        textTime.Text = Utils.TimeAgoAsString(_message.creationTime);

        // The title starts as a gray colour prefix for read messages or a white one for unread
        // messages. Only the invite branch appends text to it.
        string message_title = (message.isRead) ? Consts.STR_COLOR_TEXT_GRAY : Consts.STR_COLOR_TEXT_WHITE;

        if (messageType == "invite")
        {
            textDescription.gameObject.SetActiveRecursively(false);
            
            // Invites need a non-null correspondent, because its uniqueNick goes into the title.
            message_title += string.Format(Strings.GetString("IDS_TEXTS_FRIEND_INVITE_MESSAGE_SHORT"), _message.correspondent.uniqueNick);

            buttonPos.SetContentText(Strings.GetString("IDS_TEXTS_MESSAGE_DESCRIPTION_BTN_POS"));
            buttonNeg.SetContentText(Strings.GetString("IDS_TEXTS_MESSAGE_DESCRIPTION_BTN_NEG"));
            buttonPos.SetAction(OnAcceptConfirmation);
            buttonNeg.SetAction(OnDecline);

            string messageText = (string)_message.messageParts["message_text"];
            // Without sender info in message_text, the card, params and level views keep whatever
            // an earlier SetData put there.
            if (messageText != null && messageText.Length > 0)
            {
                GameSpyUtils.PlayerPublicInfo playerInfo = GameSpyUtils.ParsePublicInfo(messageText);

                CardGangster leaderCard = CardGangster.CreateGangsterCard(playerInfo.leaderCard,
                                                                          playerInfo.leaderLevel,
                                                                          0,
                                                                          playerInfo.abilityLevel,
                                                                          0);
                // An evo-material leader is not shown, so a null card goes to both views instead.
                if (leaderCard != null && leaderCard.data.isEvoMaterial)
                {
                    leaderCard = null;
                }
                
                _gangsterParams.SetData(leaderCard);

                textFriendLevel.Text = Strings.GetStringFormat("IDS_TEXTS_STATUS_BAR_LVL", playerInfo.playerLevel);
                _cardView.SetData(leaderCard);
            }
        }
        else if (messageType == "gift")
        {
            textDescription.gameObject.SetActiveRecursively(true);
            buttonNeg.gameObject.SetActiveRecursively(false);

            // The description is rebuilt from empty. Example: text "Thanks" with 5 hard and 0 soft
            // gives "Thanks", a blank line, the gift heading with a colon, another blank line,
            // then "5" with the hard-currency label. The soft line is skipped because 0 is not
            // above 0.
            textDescription.Text = string.Empty;

            string text = GameSpyUtils.GetServerMessageText((string)_message.messageParts["message_text"]);
            if (!string.IsNullOrEmpty(text))
                textDescription.Text += text;

            Money giftReward = GameSpyUtils.GetMoneyReward((string)_message.messageParts["message_text"]);

            // With a reward the positive button is labelled as accept, otherwise as discard. In
            // both cases it calls OnAccept.
            if (giftReward != null)
            {
                textDescription.Text += string.Format("\n\n{0}:\n", Strings.GetString("IDS_TEXTS_BROADCAST_MESSAGE_GIFT_INFO"));

                if (giftReward.hard > 0)
                {
                    textDescription.Text += "\n" + string.Format("{0} {1}", giftReward.hard, Strings.GetString("IDS_TEXTS_HC"));
                }

                if (giftReward.soft > 0)
                {
                    textDescription.Text += "\n" + string.Format("{0} {1}", giftReward.soft, Strings.GetString("IDS_TEXTS_SC"));
                }

                buttonPos.SetContentText(Strings.GetString("IDS_TEXTS_MESSAGE_DESCRIPTION_BTN_POS"));
            }
            else
            {
                buttonPos.SetContentText(Strings.GetString("IDS_TEXTS_BROADCAST_MESSAGE_DISCARD"));
            }

            buttonPos.SetAction(OnAccept);
        }
        else if (messageType == "text_message")
        {
            textDescription.Text = (string)_message.messageParts["message_text"];
            // A plain text message gets a single button that discards it through OnDecline.
            buttonPos.SetAction(OnDecline);
            buttonPos.SetContentText(Strings.GetString("IDS_TEXTS_BROADCAST_MESSAGE_DISCARD"));
            buttonNeg.gameObject.SetActiveRecursively(false);
        }
        else if (messageType == "event_announcement")
        {
            textDescription.Text = (string)_message.messageParts["message_text"];
            buttonPos.SetAction(OnDetails);
            buttonPos.SetContentText(Strings.GetString("IDS_TEXTS_EVENT_MSG_BTN_NAME"));
            buttonNeg.gameObject.SetActiveRecursively(false);
        }
        else
        {
            // Unknown types only get labels, so their button actions and visibility stay as last
            // set on these views.
            buttonPos.SetContentText(Strings.GetString("IDS_TEXTS_MESSAGE_DESCRIPTION_BTN_POS"));
            buttonNeg.SetContentText(Strings.GetString("IDS_TEXTS_MESSAGE_DESCRIPTION_BTN_NEG"));
        }

        textTitle.Text = message_title;

        _messageViewState = MessageViewState.STATE_SHOWING_MESSAGE;
    }

    /// <summary>
    /// Opens a scrollable popup with the current event's details, no title and an OK button with no
    /// callback. The alignment is set after Init because InitContent resets it to centre.
    /// </summary>
    private void OnDetails()
    {
        PopupScrollable popup = WindowManager.instance.ShowWindow<PopupScrollable>("PopupScrollable");


        popup.Init(null, GameManager.instance.pveEvent.GetCurrEventDetailsStr(),
                   Strings.GetString("IDS_TEXTS_BTN_OK"), null);
        popup.SetMessageAlignment(SpriteText.Alignment_Type.Left);
    }

    /// <summary>
    /// Two-button confirmation with No on the left and no callback, and Yes on the right calling
    /// OnAccept. backButtonPos 1 makes Back press No.
    /// </summary>
    void OnAcceptConfirmation()
    {
        var window = WindowManager.instance.ShowSimplePopup();

        window.Init(null, string.Format(Strings.GetString("IDS_TEXTS_FRIEND_INVITE_ACCEPT_CONF"), _message.correspondent.uniqueNick),
                    Strings.GetString("IDS_TEXTS_BTN_NO"), null,
                    Strings.GetString("IDS_TEXTS_BTN_YES"), OnAccept, 1);
    }

    /// <summary>
    /// Closes the window, then hands the record id to actionAcceptMessages. The invite analytics
    /// event is only sent when that callback is set.
    /// </summary>
    private void OnAccept()
    {
        Close();

        if (actionAcceptMessages != null)
        {
            actionAcceptMessages(_message.recordId);

            string messageType = (string)_message.messageParts["message"];
            if (messageType == "invite")
            {
                CardGangster leaderGangster = GameManager.instance.profile.gangsterDeck.GetLeader();
                // Analytics gets the leader's id, or the localized no-skill text when the deck has
                // no leader.
                string leaderType = "";
                
                if (leaderGangster == null)
                    leaderType = Strings.GetString("IDS_TEXTS_GANGSTER_SKILL_NONE");
                else
                    leaderType = leaderGangster.id;

                string friendID = _message.correspondent.uniqueNick;

                GameAnalytics.FriendAccepted(leaderType, friendID,
                                           GameSpyObject.Instance.FriendsManager.GetNumberOfFriends(), GameManager.instance.profile.level);
            }
        }
    }

    /// <summary>
    /// Mirrors OnAccept, using actionDeclineMessages and logging a denied event.
    /// </summary>
    private void OnDecline()
    {
        Close();

        if (actionDeclineMessages != null)
        {
            actionDeclineMessages(_message.recordId);

            string messageType = (string)_message.messageParts["message"];
            if (messageType == "invite")
            {
                CardGangster leaderGangster = GameManager.instance.profile.gangsterDeck.GetLeader();
                string leaderType = "";

                if (leaderGangster == null)
                    leaderType = Strings.GetString("IDS_TEXTS_GANGSTER_SKILL_NONE");
                else
                    leaderType = leaderGangster.id;


                string friendID = _message.correspondent.uniqueNick;

                GameAnalytics.FriendDenied(leaderType, friendID,
                                           GameSpyObject.Instance.FriendsManager.GetNumberOfFriends(), GameManager.instance.profile.level);
            }
        }
    }

    void Update()
    {
        switch (_messageViewState)
        {
            case MessageViewState.STATE_SHOWING_MESSAGE:
                break;

            case MessageViewState.STATE_SECURING_FRIENDSHIP:
                GameSpyObject.Instance.FriendsManager.BefriendingComplete();
                break;

            default:
                break;
        }
    }
}
