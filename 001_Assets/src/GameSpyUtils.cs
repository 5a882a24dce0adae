using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Zenmetor.Localization;

public static class GameSpyUtils
{
	public enum BanReason
	{
		SUSPICIOUS_ACTIVITY
	}

	public struct PlayerPublicInfo
	{
		public int playerLevel;
		public string leaderCard;
		public int leaderLevel;
		public int abilityLevel;
	}

	private const string RANDOM_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
	private const string RANDOM_NUMS = "0123456789";

	public static bool IsUserAGuest()
	{
		string nick = GameManager.instance.profile.gamespyNickname;
		return string.IsNullOrEmpty(nick) || nick == GameManager.instance.multiplayerConsts.GUEST_NAME;
	}

	public static string GenerateRandomStringCharsAndNums(System.Random random, int length)
	{
		return GenerateRandomString(random, length, RANDOM_CHARS + RANDOM_NUMS);
	}

	public static string GenerateRandomStringNums(System.Random random, int length)
	{
		return GenerateRandomString(random, length, RANDOM_NUMS);
	}

	private static string GenerateRandomString(System.Random random, int length, string chars)
	{
		StringBuilder result = new StringBuilder(length);
		for (int i = 0; i < length; i++)
		{
			result.Append(chars[random.Next(chars.Length)]);
		}
		return result.ToString();
	}

	public static string GetLeaderCardInfoForInvite()
	{
		CardGangster leader = GameManager.instance.profile.gangsterDeck.GetLeader();
		return "PL:" + GameManager.instance.profile.level
			+ ";LC:" + (leader != null ? leader.data.id : string.Empty)
			+ ";LL:" + (leader != null ? leader.level : 0)
			+ ";AL:" + (leader != null ? leader.abilityLevel : 0);
	}

	public static PlayerPublicInfo ParsePublicInfo(string publicInfo)
	{
		PlayerPublicInfo info = new PlayerPublicInfo();
		info.leaderCard = string.Empty;
		foreach (KeyValuePair<string, string> item in SplitItems(publicInfo))
		{
			switch (item.Key)
			{
			case "PL":
				int.TryParse(item.Value, out info.playerLevel);
				break;
			case "LC":
				info.leaderCard = item.Value;
				break;
			case "LL":
				int.TryParse(item.Value, out info.leaderLevel);
				break;
			case "AL":
				int.TryParse(item.Value, out info.abilityLevel);
				break;
			}
		}
		return info;
	}

	public static bool IsValidLeaderCard(string cardId)
	{
		return !string.IsNullOrEmpty(cardId) && cardId.StartsWith(GameSpyConsts.VALID_LEADERCARD_PREFIX);
	}

	public static string GetBanMessage(BanReason reason)
	{
		return Strings.GetString("IDS_TEXTS_BAN_" + reason);
	}

	public static byte[] GetMergedSave(Dictionary<string, object> data)
	{
		MemoryStream save = new MemoryStream();
		for (int i = 0; i < GameSpyConsts.SAVE_FIELDS.Length; i++)
		{
			object part;
			if (data.TryGetValue(GameSpyConsts.SAVE_FIELDS[i], out part) && part is byte[])
			{
				byte[] bytes = (byte[])part;
				save.Write(bytes, 0, bytes.Length);
			}
		}
		return save.ToArray();
	}

	public static Money GetMoneyReward(string messageText)
	{
		Money reward = new Money();
		foreach (KeyValuePair<string, string> item in SplitItems(messageText))
		{
			int amount;
			int.TryParse(item.Value.Split(',')[0], out amount);
			if (item.Key == GameSpyConsts.GIFT_PARAM_HARD_CURRENCY)
				reward.hard += amount;
			else if (item.Key == GameSpyConsts.GIFT_PARAM_SOFT_CURRENCY)
				reward.soft += amount;
			else if (item.Key == GameSpyConsts.GIFT_PARAM_SOCIAL_POINTS)
				reward.points += amount;
		}
		return (reward.hard > 0 || reward.soft > 0 || reward.points > 0) ? reward : null;
	}

	public static string GetServerMessageText(string messageText)
	{
		string[] giftParams = { GameSpyConsts.GIFT_PARAM_XP, GameSpyConsts.GIFT_PARAM_HARD_CURRENCY, GameSpyConsts.GIFT_PARAM_SOFT_CURRENCY,
			GameSpyConsts.GIFT_PARAM_SOCIAL_POINTS, GameSpyConsts.GIFT_PARAM_PVP_ENERGY, GameSpyConsts.GIFT_PARAM_PVE_ENERGY, GameSpyConsts.GIFT_PARAM_ITEM };
		List<string> lines = new List<string>();
		foreach (KeyValuePair<string, string> item in SplitItems(messageText))
		{
			if (Array.IndexOf(giftParams, item.Key) < 0)
				lines.Add(item.Value);
		}
		return string.Join("\n", lines.ToArray());
	}

	public static bool NameChangeRewardFound()
	{
		Money reward = GetNameChangeReward();
		return reward.hard > 0 || reward.soft > 0 || reward.points > 0;
	}

	public static Money GetNameChangeReward()
	{
		MultiplayerConsts consts = GameManager.instance.multiplayerConsts;
		return new Money(consts.INCENTIVISED_NAMECHANGE_REWARD_SOFT, consts.INCENTIVISED_NAMECHANGE_REWARD_HARD, consts.INCENTIVISED_NAMECHANGE_REWARD_RESPECT);
	}

	// "key:value;key:value"; an item without a key gives an empty key and the whole item as value.
	private static List<KeyValuePair<string, string>> SplitItems(string text)
	{
		List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
		if (string.IsNullOrEmpty(text))
			return items;
		foreach (string item in text.Split(';'))
		{
			if (item.Trim().Length == 0)
				continue;
			int colon = item.IndexOf(':');
			if (colon < 0)
				items.Add(new KeyValuePair<string, string>(string.Empty, item.Trim()));
			else
				items.Add(new KeyValuePair<string, string>(item.Substring(0, colon).Trim(), item.Substring(colon + 1).Trim()));
		}
		return items;
	}
}
