/*
 * Message list row that builds a one-line summary of a message, shows how long ago it was created,
 * and hides the new marker once the message is read.
 */
using UnityEngine;

public class ILMessage : ILExpandedController {
    
    public SpriteText textMessage;
    public SpriteText textTime;
    public PackedSprite imageNew;
    public UIButton button;
    
    Message _message;
    
    public Message message {
        get { return _message; }
    }
    
    public void SetData(Message message, int index, bool expanded) {
        base.SetData(index, expanded);
        _message = message;
        textTime.Text = Utils.TimeAgoAsString(_message.creationTime);
        string strType = (string)_message.messageParts["message"];
        // The text starts with a color prefix, gray for read messages and white for unread ones;
        // invite, accept, decline and gift types then fill a localized template with the
        // correspondent's unique nick, text messages and announcements append their title part,
        // and any other type gets a fixed placeholder.
        string text = message.isRead ? Consts.STR_COLOR_TEXT_GRAY : Consts.STR_COLOR_TEXT_WHITE;
        if (strType == "invite") {
            text += string.Format(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_FRIEND_INVITE_MESSAGE_SHORT"), _message.correspondent.uniqueNick);
        } else if (strType == "accept") {
            text += string.Format(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_FRIEND_INVITE_ACCEPTED_MESSAGE_SHORT"), _message.correspondent.uniqueNick);
        } else if (strType == "decline") {
            text += string.Format(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_FRIEND_INVITE_DECLINED_MESSAGE_SHORT"), _message.correspondent.uniqueNick);
        } else if (strType == "gift") {
            text += string.Format(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GIFT_MESSAGE_SHORT"), _message.correspondent.uniqueNick);
        } else if (strType == "text_message" || strType == "event_announcement" ) {
            text += (string)_message.messageParts["title"];
        } else {
            text += "whatever";
        }
        textMessage.Text = text;
        imageNew.Hide(_message.isRead);
    }
}
