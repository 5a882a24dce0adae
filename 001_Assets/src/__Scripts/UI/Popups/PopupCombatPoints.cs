/*
 * Shows a co-op partner's profile card with rank, relation, the player's social points and an
 * optional points reward, and lets the player send a friend invite. SetData fills everything and
 * must run before OnInvite, which reads the stored partner.
 */
using UnityEngine;

public class PopupCombatPoints : WindowInventory
{
	public SlicedButtonView buttonInvite;

	public SlicedButtonView buttonClose;

	public SpriteText textRank;

	public SpriteText textPlayerName;

	public SpriteText textStatus;

	public SpriteText textInvite;

	public SpriteText textPointsReward;

	public SpriteText textCurrentPoints;

	public Transform pvtCard;

	private CardGangster _card;

	private CoopPartner _partner;

	private void Awake()
	{
		buttonClose.SetAction(Close);
		buttonInvite.SetAction(OnInvite);
	}

	private void Update()
	{
	}

	public void SetData(CoopPartner partner, bool pointsWereRecieved)
	{
		_partner = partner;
		_card = partner.GetLeaderCard();
		textPlayerName.Text = partner.GetPlayerName();
		// The localization component reloads the raw template first, so the string.Format below
		// fills a fresh placeholder instead of text that was already formatted.
		textRank.GetComponent<LocalizationComponent>().UpdateText();
		SpriteText spriteText = textRank;
		object[] args = new object[1] { partner.GetPlayerLevel() };
		spriteText.Text = string.Format(args: args, format: spriteText.Text);
		textStatus.Text = Zenmetor.Localization.Strings.GetString((partner.GetRelation() == Relation.FRIEND || partner.GetRelation() == Relation.INVITED_FRIEND) ? "IDS_TEXTS_FRIEND" : "IDS_TEXTS_EXPLORER");
		// Friends and invited friends get no invite button or invite text, and their status is
		// drawn in white.
		if (partner.GetRelation() == Relation.FRIEND || partner.GetRelation() == Relation.INVITED_FRIEND)
		{
			buttonInvite.SetVisible(value: false);
			textInvite.Hide(state: true);
			textStatus.SetColor(Color.white);
		}
		CardGangsterView cardGangsterView = base.CreatePrefab<CardGangsterView>("CardGangsterView", pvtCard);
		// Same pattern as the rank: reload the template, then fill it with current points and the
		// maximum social points.
		textCurrentPoints.GetComponent<LocalizationComponent>().UpdateText();
		SpriteText spriteText2 = textCurrentPoints;
		object[] obj = new object[2]
		{
			GameManager.instance.profile.money.points,
			GameManager.instance.consts.maxSocialPoints
		};
		spriteText2.Text = string.Format(args: obj, format: spriteText2.Text);
		// The reward line shows the partner's unconditional bonus only when points were actually
		// received; otherwise it is hidden.
		if (pointsWereRecieved)
		{
			textPointsReward.GetComponent<LocalizationComponent>().UpdateText();
			SpriteText spriteText3 = textPointsReward;
			int bonusAmountNoConditions = PVECoopHelper.GetBonusAmountNoConditions(partner);
			spriteText3.Text = string.Format(args: new object[1] { bonusAmountNoConditions }, format: spriteText3.Text);
		}
		else
		{
			textPointsReward.Hide(state: true);
		}
		cardGangsterView.SetData(_card);
		// Completes the tutorial step waiting for this popup, if such a step exists.
		Tutorial.FinishFunctionIfExist("WaitCombatPoints");
	}

	public override void OnCloseWindow()
	{
		base.OnCloseWindow();
		ReleaseData();
		// Closing advances the matching tutorial step after the data is released.
		Tutorial.FinishFunctionIfExist("WaitCloseCombatPoints");
	}

	/// <summary>
	/// Checked in order: a guest is sent to name creation and the popup stays open. An existing
	/// friend, an already sent invite, or the friend limit for the player's level each queue a
	/// message popup and close. Only when none apply is the invite request sent.
	/// </summary>
	public void OnInvite()
	{
		if (GameSpyUtils.IsUserAGuest())
		{
			Dialogs.ShowCreateNamePopup(null);
		}
		else if (GameSpyObject.Instance.FriendsManager.IsUserAFriend(_partner.GetUserIdentity().gamespyId))
		{
			// The message is queued rather than shown directly, so it appears after this popup
			// closes.
			WindowManager.instance.AddWindowToQueue(delegate
			{
				WindowManager.instance.ShowSimplePopup().Init(string.Empty, Zenmetor.Localization.Strings.GetString("IDS_TEXTS_FRIEND_INVITE_ALREADY_FRIEND"), Zenmetor.Localization.Strings.GetString("IDS_TEXTS_BTN_OK"), null);
			});
			Close();
		}
		else if (GameSpyObject.Instance.FriendsManager.AlreadySentInviteToUser(_partner.GetPlayerName()))
		{
			WindowManager.instance.AddWindowToQueue(delegate
			{
				WindowManager.instance.ShowSimplePopup().Init(string.Empty, Zenmetor.Localization.Strings.GetString("IDS_TEXTS_FRIEND_INVITE_ALREADY_SENT"), Zenmetor.Localization.Strings.GetString("IDS_TEXTS_BTN_OK"), null);
			});
			Close();
		}
		else if (GameSpyObject.Instance.FriendsManager.MaxNumberOfFriendsReached(GameManager.instance.profile.level))
		{
			WindowManager.instance.AddWindowToQueue(delegate
			{
				WindowManager.instance.ShowSimplePopup().Init(string.Empty, Zenmetor.Localization.Strings.GetString("IDS_TEXTS_FRIENDS_LIMIT_REACHED"), Zenmetor.Localization.Strings.GetString("IDS_TEXTS_BTN_OK"), null);
			});
			Close();
		}
		else
		{
			GameSpyObject.Instance.FriendsManager.RequestFriendInvite(_partner.GetUserIdentity());
			Close();
		}
		// Runs after every branch, including the guest branch, so the cached friend data is always
		// cleared.
		GameSpyObject.Instance.PVPDataManager.UserFriendDataManager = null;
	}
}
