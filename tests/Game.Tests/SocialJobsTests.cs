using System;
using System.Collections.Generic;
using System.IO;
using Gamespy.Common;
using UnityEngine;
using Xunit;

public class SocialJobsTests
{
	[Fact]
	public void PlayersFindInviteAcceptRemoveAndDeclineFriends()
	{
		string alice = Named("ALICE", null);
		string bob = Named("BOB", alice);
		File.WriteAllText(Environment.GetEnvironmentVariable("GAMESPY_STANDIN_DATA"), Server().Replace("\"ClockOffsetSeconds\":0", "\"ClockOffsetSeconds\":259200"));
		GameRun.Play("tap buttonTabSearch/button\nframes 5\ntype pageInviteFriend/textFieldFriendName NOBODY\ntap pageInviteFriend/buttonSearch\nframes 5");
		PageInviteFriend search = (PageInviteFriend)UnityEngine.Object.FindObjectOfType(typeof(PageInviteFriend));
		Assert.Equal(Zenmetor.Localization.Strings.GetString("IDS_TEXTS_ADD_FRIEND_USER_NOT_FOUND"), search.textWarn.Text);
		GameRun.Play("type pageInviteFriend/textFieldFriendName alice\ntap pageInviteFriend/buttonSearch\nframes 5\ntap buttonSendRequest");
		UIManager.Tap(Popup().button.button.button);
		GameRun.Play("frames 5");
		Assert.Contains("\"message\":\"invite\"", Server());

		Restart(alice, "tap buttonFriends/button\nframes 5\ntap buttonTabMessages/button\nframes 5");
		GameRun.Play("tap ILMessage/button#2\nframes 2\ntap WindowMessageDescription/buttonPos\nframes 2");
		UIManager.Tap(Popup().buttonRight.button.button);
		GameRun.Play("frames 20");
		Assert.Contains("\"friendname1\":\"ALICE\"", Server());
		Assert.DoesNotContain("\"message\":\"invite\"", Server());
		Assert.Equal("BOB", GameSpyObject.Instance.FriendsManager.GetFriendCombatInfo()[0].user.uniqueNick);

		Restart(bob, "frames 10\ntap buttonFriends/button\nframes 5");
		Assert.Equal("ALICE", GameSpyObject.Instance.FriendsManager.GetFriendCombatInfo()[0].user.uniqueNick);
		Assert.DoesNotContain("\"message\":\"accept\"", Server());
		GameRun.Play("tap buttonSendRequest");
		UIManager.Tap(Popup().button.button.button);
		GameRun.Play("frames 10");
		Assert.DoesNotContain("friendname1", Server());
		Assert.Empty(GameSpyObject.Instance.FriendsManager.GetFriendCombatInfo());
		GameRun.Play("tap buttonTabSearch/button\nframes 5\ntype pageInviteFriend/textFieldFriendName ALICE\ntap pageInviteFriend/buttonSearch\nframes 5\ntap buttonSendRequest");
		UIManager.Tap(Popup().button.button.button);
		GameRun.Play("frames 5");

		Restart(alice, "tap buttonFriends/button\nframes 5\ntap buttonTabMessages/button\nframes 5");
		GameRun.Play("tap ILMessage/button#2\nframes 2\ntap WindowMessageDescription/buttonNeg\nframes 10");
		Assert.DoesNotContain("\"message\":\"invite\"", Server());
		Assert.DoesNotContain("friendname1", Server());
		Assert.Null(Row("invite"));
	}

	[Fact]
	public void GiftFromTheServerIsOpenedAcceptedCreditedAndDismissed()
	{
		string alice = Named("ALICE", null);
		Gamespy.Authentication.Account ops = new Gamespy.Authentication.Account();
		ops.Create(0, 0, "OPS", "OPS", "ops");
		ops.Authenticate(0, 0, "OPS", "ops");
		Gift(ops, "hc:7;sc:300");

		Restart(alice, "tap buttonFriends/button\nframes 5\ntap buttonTabMessages/button\nframes 5");
		Money before = GameManager.instance.profile.money.ToMoney();
		SpriteText badge = ((PopupFriends)UnityEngine.Object.FindObjectOfType(typeof(PopupFriends))).buttonTabMessages.notificator.textValue;
		int unread = GameSpyObject.Instance.MessageManager.GetNumberOfUnreadMessages();
		Assert.Equal(unread.ToString(), badge.Text);
		GameRun.Play("tap ILMessage/button#2\nframes 5");
		Assert.Equal((unread - 1).ToString(), badge.Text);
		Assert.Contains("\"acknowledged\":\"true\"", Server());
		GameRun.Play("tap WindowMessageDescription/buttonPos\nframes 10");
		Assert.Equal(before.hard + 7, GameManager.instance.profile.money.ToMoney().hard);
		Assert.Equal(before.soft + 300, GameManager.instance.profile.money.ToMoney().soft);
		Assert.DoesNotContain("\"message\":\"gift\"", Server());
		Assert.Null(Row("gift"));
		Gift(ops, "sc:50");
		GameRun.Start("frames 60");
		Assert.Equal(before.soft + 300, GameManager.instance.profile.money.ToMoney().soft);
		// A gift opened while the network is down can be taken once it is back: the failed read mark does not stop the messages.
		GameRun.Play("tap buttonFriends/button\nframes 5\ntap buttonTabMessages/button\nframes 5\nnetwork off\ntap ILMessage/button#2\nframes 30\nnetwork on\ntap PopupSimple/button\nframes 9300");
		GameRun.Play("tap WindowMessageDescription/buttonPos\nframes 10");
		Assert.Equal(before.soft + 350, GameManager.instance.profile.money.ToMoney().soft);
	}

	static void Gift(Gamespy.Authentication.Account ops, string reward)
	{
		new Gamespy.CloudStorage.GameDataTable(ops.SecurityToken, "messages_and").CreateRecord(new Gamespy.Common.Record(new List<Field> {
			new Field("message", FieldType.unicodeStringValue, "gift"),
			new Field("message_text", FieldType.unicodeStringValue, reward),
			new Field("receiverid", FieldType.intValue, GameSpyObject.GameSpy.account.Authenticate_ProfileId.ToString()),
			new Field("delivered", FieldType.booleanValue, "false"),
			new Field("acknowledged", FieldType.booleanValue, "false") }));
	}

	[Fact]
	public void CoopWinPaysBothPartnersAndKeepsTheRecentPartner()
	{
		string alice = Named("ALICE", null);
		string bob = Named("BOB", alice);
		CoopPartner partner = null;
		for (int i = 0; i < 50 && partner == null; i++)
		{
			GameSpyObject.Instance.MatchmakingManager.ClearPickedCoopPartners();
			partner = Array.Find(PVECoopHelper.GetPotentialPartners(), p => p.GetPlayerName() == "ALICE");
		}
		int points = GameManager.instance.profile.money.ToMoney().points;
		bool bonus;
		PVECoopHelper.FightDone(partner, PVPBattleSession.LastResult.WIN, out bonus);
		GameManager.instance.SaveProgressImmediately();
		GameRun.Play("frames 10");
		Assert.True(bonus);
		Assert.Equal(points + GameManager.instance.multiplayerConsts.PLAYER_SOCIAL_REWARD_COOP_STRANGER, GameManager.instance.profile.money.ToMoney().points);
		Assert.Contains("\"message\":\"coop_stranger\"", Server());

		Restart(bob, "frames 5");
		Assert.False(GameManager.instance.profile.recentPartners.ShouldReceiveBonus("ALICE", GameSpyObject.Instance.GSTime.GetTime()));

		Restart(alice, "frames 30\ntap buttonBack\nframes 120\ntap PopupDailyBonus/buttonClose\nframes 10");
		points = GameManager.instance.profile.money.ToMoney().points;
		UIManager.Tap(Popup().button.button.button);
		GameRun.Play("frames 5");
		Assert.Equal(points + GameManager.instance.multiplayerConsts.PLAYER_SOCIAL_REWARD_COOP_STRANGER, GameManager.instance.profile.money.ToMoney().points);
		GameManager.instance.SaveProgressImmediately();
		GameRun.Play("frames 5");
		Restart(alice, "frames 30");
		Assert.False(GameSpyObject.Instance.MessageManager.MessageNumsByTypeReady());
	}

	[Fact]
	public void WeeklyEventScoresAreRankedOnTheLeaderboard()
	{
		string alice = Named("ALICE", null);
		GameSpyObject.Instance.LBProfile.SetNewScore("weekly_regular_wins", 1, LeaderboardProfile.NewScoreAction.ADD);
		GameSpyObject.Instance.LBProfile.SetNewScore("weekly_regular_wins", 2, LeaderboardProfile.NewScoreAction.ADD);
		GameManager.instance.SaveProgressImmediately();
		GameRun.Play("frames 5");
		Named("BOB", alice);
		GameSpyObject.Instance.LBProfile.SetNewScore("weekly_regular_wins", 5, LeaderboardProfile.NewScoreAction.ADD);
		GameManager.instance.SaveProgressImmediately();
		GameRun.Play("frames 5");
		Assert.Contains("\"event_score_1\":\"5\"", Server());

		Restart(alice, "tap buttonFriends/button\nframes 5\ntap buttonTabLeaderboards/button\nframes 10");
		PopupFriends friends = (PopupFriends)UnityEngine.Object.FindObjectOfType(typeof(PopupFriends));
		Assert.Equal(Zenmetor.Localization.Strings.GetStringFormat("IDS_TEXTS_LB_YOUR_SCORE", "3"), friends.pageLeaderboards.textYourScore.Text);
		ILLBRecord[] rows = (ILLBRecord[])UnityEngine.Object.FindObjectsOfType(typeof(ILLBRecord));
		Assert.Equal(new string[] { "1. BOB", "2. ALICE" }, Array.ConvertAll(rows, r => r.textName.Text));
		Assert.Equal("3", rows[1].textScore.Text);
		GameRun.Play("tap ILLBRecord/button#2\nframes 2");
		WindowScoreDescription score = (WindowScoreDescription)UnityEngine.Object.FindObjectOfType(typeof(WindowScoreDescription));
		Assert.Equal("ALICE", score.textUserName.Text);
		Assert.Equal(Zenmetor.Localization.Strings.GetStringFormat("IDS_TEXTS_LB_PLACE", 2), score.textPlace.Text);
	}

	[Fact]
	public void EventCheckpointAndEndRewardsArePaidOnce()
	{
		string alice = Named("ALICE", null);
		GameSpyObject.Instance.LBProfile.SetNewScore("weekly_regular_wins", 7, LeaderboardProfile.NewScoreAction.ADD);
		GameManager.instance.SaveProgressImmediately();
		GameRun.Play("frames 5");
		string login = "frames 30\ntap buttonBack\nframes 120";
		Restart(alice, login);
		Assert.Equal("Checkpoint reached.\nCheckpoint:5\nReward:soft: 100\n", Popup().textMessage.Text);
		Money cash = GameManager.instance.profile.money.ToMoney();
		UIManager.Tap(Popup().button.button.button);
		Assert.Equal(cash.soft + 100, GameManager.instance.profile.money.ToMoney().soft);
		GameRun.Play("frames 5");
		Restart(alice, login);
		Assert.Null(WindowManager.instance.GetShownSimplePopup());

		File.WriteAllText(Environment.GetEnvironmentVariable("GAMESPY_STANDIN_DATA"), Server().Replace("\"ClockOffsetSeconds\":0", "\"ClockOffsetSeconds\":" + (int)(new DateTime(2037, 1, 10) - DateTime.UtcNow).TotalSeconds));
		Restart(alice, login);
		Assert.StartsWith("The event Weekly wins is over.\nYour score: 7. Your place: 1.\nMedal: Tier 1", Popup().textMessage.Text);
		cash = GameManager.instance.profile.money.ToMoney();
		UIManager.Tap(Popup().button.button.button);
		Assert.Equal(cash.hard + 50, GameManager.instance.profile.money.ToMoney().hard);
		GameRun.Play("frames 5");
		Restart(alice, login);
		Assert.Null(WindowManager.instance.GetShownSimplePopup());
	}

	// A new player with the tutorial done who has chosen a name, on the map; the next one shares the first's server.
	static string Named(string name, string first)
	{
		string dir = GameRun.NewPlayer();
		if (first != null)
			Environment.SetEnvironmentVariable("GAMESPY_STANDIN_DATA", Path.Combine(first, "gamespy.dat"));
		GameRun.Start("frames 5\ntap buttonTap\nframes 30");
		GameManager.instance.profile.Tutorialstep = string.Empty;
		GameManager.instance.SaveProgressImmediately();
		GameRun.Play("frames 5");
		GameRun.Start("frames 60\ntap buttonFriends/button\nframes 5");
		UIManager.Tap(Popup().buttonLeft.button.button);
		GameRun.Play("frames 5\ntype textInputField " + name + "\ntap buttonStart\nframes 60");
		UIManager.Tap(Popup().button.button.button);
		GameRun.Play("frames 10");
		return dir;
	}

	static void Restart(string dir, string script)
	{
		GameRun.UsePlayer(dir);
		GameRun.Start("frames 60\n" + script);
	}

	static PopupSimple Popup()
	{
		UnityEngine.Object[] popups = UnityEngine.Object.FindObjectsOfType(typeof(PopupSimple));
		return (PopupSimple)popups[popups.Length - 1];
	}

	static ILMessage Row(string type)
	{
		foreach (ILMessage row in UnityEngine.Object.FindObjectsOfType(typeof(ILMessage)))
		{
			if ((string)row.message.messageParts["message"] == type)
				return row;
		}
		return null;
	}

	static string Server()
	{
		return File.ReadAllText(Environment.GetEnvironmentVariable("GAMESPY_STANDIN_DATA"));
	}
}
