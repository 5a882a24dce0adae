/*
 * Drives the add-friend form: it checks the typed name, searches the server for it, and sends the
 * invite once a user is found. OnSearch moves the state from the form to searching when every
 * local check passes. Update then polls FriendsManager until the search completes or fails, and
 * returns to the form. The found user is stored for SendInvite, and the action fields tell the
 * caller when to show the wait indicator and when a result is ready.
 */
using UnityEngine;
using System;
using Zenmetor.Localization;

public class PageInviteFriend : MonoHelper 
{
	public enum InviteState
	{
		STATE_SHOW_FORM,
		STATE_SEARCHING_USER,
		STATE_SHOW_ERROR
	}
	
	public SlicedButtonView buttonSearch;
    public SpriteText textWarn;
    public UITextField textFieldFriendName;

    /// <summary>
    /// Set by a completed search and cleared after an invite is sent.
    /// </summary>
    private UserIdentity _userToInvite;
    private CoopPartner _userToInviteData;
    private InviteState _inviteState;
    
    public Action actionInviteSent;
    public Action<CoopPartner> actionSearchFinished;
    /// <summary>
    /// The arguments are a show flag, a float (20 when a search starts, 0 when hiding) and a
    /// further flag, always false here.
    /// </summary>
    public Action<bool, float, bool> actionShowWaitIndicator;

    public void Awake() {
        // Focusing the name field clears it and hides any warning.
        textFieldFriendName.SetFocusDelegate((field) =>
        {
            field.Text = string.Empty;
            HideWarnText();
        });
    }


    private void SetWarnText(String id) {
        textWarn.Hide(false);
        textWarn.Text = Strings.GetString(id);
    }

    private void HideWarnText() 
    {
        textWarn.Hide(true);
    }
	
    /// <summary>
    /// Ignored while a search runs, so a pending result is kept; otherwise it resets the form and
    /// binds the search button.
    /// </summary>
    public void SetData() {
        if (_inviteState != InviteState.STATE_SEARCHING_USER)
        {
            buttonSearch.SetAction(OnSearch);
            _inviteState = InviteState.STATE_SHOW_FORM;

            textFieldFriendName.Text = string.Empty;
            textFieldFriendName.maxLength = GameManager.instance.multiplayerConsts.PLAYER_NAME_MAX_LENGTH;
            HideWarnText();
        }
    }
	
    private void OnSearch() {
        if (_inviteState == InviteState.STATE_SHOW_FORM) {
            // The name is trimmed and upper-cased before every check and before the search.
            String nameToFind = textFieldFriendName.Text.Trim().ToUpper(); ;        
            // The checks run in this order: fewer than 3 characters, guest name, own nick, already
            // a friend, invite already sent, invite already received. The first one that fails
            // shows its warning and keeps the form.
            if (nameToFind == null || nameToFind.Length < 3) {
                SetWarnText("IDS_TEXTS_ADD_FRIEND_NAME_INVALID");
                _inviteState = InviteState.STATE_SHOW_FORM;
            }
            else if (nameToFind.Trim().ToUpper().Equals(GameManager.instance.multiplayerConsts.GUEST_NAME))
            {
                SetWarnText("IDS_TEXTS_SEARCH_GUEST_NAME_ERROR");
                _inviteState = InviteState.STATE_SHOW_FORM;
            }
            else if (nameToFind == GameSpyObject.Instance.PVPDataManager.OwnRecord.user.uniqueNick.ToUpper()) {
                SetWarnText("IDS_TEXTS_ADD_FRIEND_OWN_NAME");
                _inviteState = InviteState.STATE_SHOW_FORM;
            }
            else if (GameSpyObject.Instance.FriendsManager.IsUserAFriend(nameToFind)) {
                SetWarnText("IDS_TEXTS_FRIEND_INVITE_ALREADY_FRIEND");
                _inviteState = InviteState.STATE_SHOW_FORM;
            }
            else if (GameSpyObject.Instance.FriendsManager.AlreadySentInviteToUser(nameToFind)) {
                SetWarnText("IDS_TEXTS_FRIEND_INVITE_ALREADY_SENT");
                _inviteState = InviteState.STATE_SHOW_FORM;
            }
            else if (GameSpyObject.Instance.MessageManager.HaveInviteFromThisUser(nameToFind))
            {
                SetWarnText("IDS_TEXTS_FRIEND_INVITE_ALREADY_INVITED");
                _inviteState = InviteState.STATE_SHOW_FORM;
            }
            else {
                // A server search starts only when all local checks pass.
                GameSpyObject.Instance.FriendsManager.RequestFindUserByName(nameToFind);
                _inviteState = InviteState.STATE_SEARCHING_USER;

                if (actionShowWaitIndicator != null)
                {
                    actionShowWaitIndicator(true, 20, false);            
                }
            }
        }
    }

	
    /// <summary>
    /// The friend limit for the local player's level is checked first. With room left and a found
    /// user, the invite is sent, analytics are logged, a popup confirms it and the user is cleared.
    /// With no found user, the other-user limit popup is shown instead.
    /// </summary>
    public void SendInvite() {
        if (GameSpyObject.Instance.FriendsManager.MaxNumberOfFriendsReached( GameManager.instance.profile.level )) {
            PopupSimple popup = WindowManager.instance.ShowSimplePopup();
            popup.Init(null, String.Format(Strings.GetString("IDS_TEXTS_FRIENDS_LIMIT_REACHED"), _userToInvite != null ? _userToInvite.uniqueNick : string.Empty), Strings.GetString("IDS_TEXTS_BTN_OK"), null);
            _inviteState = InviteState.STATE_SHOW_FORM;
        }
        else if (_userToInvite != null ) {
            GameSpyObject.Instance.FriendsManager.RequestFriendInvite(_userToInvite);

            string cardID = string.Empty;
            int cardLevel = 0;
            // With no leader card, analytics get an empty card id and a level of 0.
            if (_userToInviteData.GetLeaderCard() != null)
            {
                cardID = _userToInviteData.GetLeaderCard().data.id;
                cardLevel = _userToInviteData.GetLeaderCard().abilityLevel;
            }
            GameAnalytics.FriendRequestSent(GameManager.instance.profile.level, _userToInviteData.GetPlayerLevel(), cardID, cardLevel);

            PopupSimple popup = WindowManager.instance.ShowSimplePopup();
            popup.Init(null, String.Format(Strings.GetString("IDS_TEXTS_FRIEND_INVITE_SUCCESS"), _userToInvite.uniqueNick), Strings.GetString("IDS_TEXTS_BTN_OK"), null);

            _userToInvite = null;
            _inviteState = InviteState.STATE_SHOW_FORM;
        } else {
            PopupSimple popup = WindowManager.instance.ShowSimplePopup();
            popup.Init(String.Format(Strings.GetString("IDS_TEXTS_OTHER_USER_FRIENDS_LIMIT_REACHED")), null, Strings.GetString("IDS_TEXTS_BTN_OK"), null);
            _inviteState = InviteState.STATE_SHOW_FORM;
        }
	}
	
    /// <summary>
    /// Only the searching state does any work; it waits each frame until the search completes or
    /// reports an error.
    /// </summary>
    private void Update() {
        switch (_inviteState) {
            case InviteState.STATE_SEARCHING_USER:
                if (GameSpyObject.Instance.FriendsManager.UserSearchCompleted()) {
                    _userToInvite = GameSpyObject.Instance.FriendsManager.GetUserFoundByName();
                    
                    if(_userToInvite == null) {
                        SetWarnText("IDS_TEXTS_ADD_FRIEND_USER_NOT_FOUND");
                        _inviteState = InviteState.STATE_SHOW_FORM;

                        if (actionShowWaitIndicator != null) 
                        {
                            actionShowWaitIndicator(false, 0, false);            
                        }
                    }
                    else 
                    {
                        // The found user's details are wrapped in a ScoreRecord with id -1 so that
                        // CoopPartner can read the level and leader card from them.
                        ScoreRecord scr = new ScoreRecord(_userToInvite, GameSpyObject.Instance.FriendsManager.GetFriendDetails(), -1);
                        _userToInviteData = new CoopPartner(scr, Relation.FRIEND);

                        if (actionShowWaitIndicator != null)
                        {
                            actionShowWaitIndicator(false, 0, false);            
                        }
                        if (actionSearchFinished != null)
                        {
                            actionSearchFinished(_userToInviteData);
                        }
                        HideWarnText();
                        // The form returns to input, while the found user stays stored for
                        // SendInvite.
                        _inviteState = InviteState.STATE_SHOW_FORM;
                    }
                }
                else if (GameSpyObject.Instance.FriendsManager.ErrorDuringUserSearch()) {
                    // A search error is shown to the user as the no-internet message.
                    SetWarnText("IDS_TEXTS_INTERNET_DISABLED");
                    _inviteState = InviteState.STATE_SHOW_FORM;

                    if (actionShowWaitIndicator != null)
                    {
                        actionShowWaitIndicator(false, 0, false);            
                    }
                }
                break;
        }
	}
}
