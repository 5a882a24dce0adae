/*
 * Turns game events such as purchases, fights, currency flow, character upgrades, friend actions
 * and network errors into analytics calls. Most events go to CFlurry.LogEvent with an
 * object-valued dictionary, and many also go to Kontagent.LogEvent with a string-valued
 * dictionary. Each public method gathers shared context through private helpers: spender tier,
 * profile id, equipped deck cost, last mission, and a fresh guest-flag dictionary that callers
 * extend with their own keys. State is shared through ABTesting.parameters. FightCompleted records
 * the last won mission there, PveFightStarted records the start time that the failed and completed
 * mission events read back, and the spender tier is read from a purchase total kept there.
 * FightStart and FightCompleted are the combat entry points, routing PVE fights to the mission
 * events and winnings to the currency events.
 */
using System;
using System.Collections.Generic;
using BattleMode = CombatRules.CombatMode;

public static class GameAnalytics
{
	/// <summary>
	/// Cap on identifier strings. AdjustStringLength and GamespyRequestDuration cut anything longer
	/// down to its first 32 characters before it goes to Kontagent.LogEvent.
	/// </summary>
	private const int MAX_ID_LENGTH = 32;
	/// <summary>
	/// Key into ABTesting.parameters whose value GetSpenderLevel unboxes as a float purchase total;
	/// this class only reads it.
	/// </summary>
	public static string IAPPurchasesTotal = "IAPPurchasesTotal";
	/// <summary>
	/// Key under which FightCompleted stores the id of the last won PVE house and
	/// GetLastMissionCompleted reads it back.
	/// </summary>
	public static string LastMissionCompleted = "LastMissionCompleted";
	/// <summary>
	/// Key under which PveFightStarted stores the fight's start DateTime. PveFightFailed and
	/// PveFightCompleted read it with the indexer rather than TryGetValue, so they rely on a start
	/// having been recorded first.
	/// </summary>
	public static string TimeMissionStarted = "TimeMissionStarted";

	/// <summary>
	/// Category shared by the currency source and sink events. Earned and spent soft and hard
	/// currency land in one category, told apart by the "Source"/"Sink" event name and by the sign
	/// of the amount.
	/// </summary>
	public static string SinkSource = "SINK_SOURCE";

	/// <summary>
	/// Cost of the deck in the current profile, attached as "DeckCost" to most CFlurry events; it
	/// goes through GameManager.instance without a null check.
	/// </summary>
	private static int GetEquippedDeckCost()
	{
		return GameManager.instance.profile.gangsterDeck.GetDeckCost();
	}

	/// <summary>
	/// Maps the stored purchase total to a tier from 0 to 4. For example, a missing key or a total
	/// of 0 gives 0, 10.00 gives 1, 25.00 gives 2, 60.00 gives 3 and 150.00 gives 4. A negative
	/// total also gives 0.
	/// </summary>
	private static int GetSpenderLevel()
	{
		float num = 0f;
		object value = null;
		// When the key is absent, num stays 0 and the result is tier 0.
		if (Zenmetor.ABTesting.ABTesting.parameters.TryGetValue(GameAnalytics.IAPPurchasesTotal, out value))
		{
			// This is an unboxing cast, so the stored object must be a boxed float; a boxed double
			// or int throws InvalidCastException here.
			num = (float)value;
		}
		int result;
		if (num <= 0f)
		{
			result = 0;
		}
		else if ((double)num < 19.99)
		{
			result = 1;
		}
		else if ((double)num < 49.99)
		{
			result = 2;
		}
		else if ((double)num < 99.99)
		{
			result = 3;
		}
		else
		{
			result = 4;
		}
		return result;
	}

	/// <summary>
	/// Profile id of the authenticated account. It is logged under "GamespayID", and FightCompleted
	/// tests the same value for being above zero before sending the mission-complete event.
	/// </summary>
	private static int GetGamespyID()
	{
		return GameSpyObject.GameSpy.account.Authenticate_ProfileId;
	}

	/// <summary>
	/// Returns "undefine" when nothing is stored under LastMissionCompleted, which is the case
	/// until FightCompleted records a PVE win.
	/// </summary>
	private static string GetLastMissionCompleted()
	{
		string result = "undefine";
		object value = null;
		if (Zenmetor.ABTesting.ABTesting.parameters.TryGetValue(GameAnalytics.LastMissionCompleted, out value))
		{
			// A stored null comes back as null, and a stored non-string throws
			// InvalidCastException.
			result = (string)value;
		}
		return result;
	}

	/// <summary>
	/// Builds a new dictionary on every call, holding only "Guest" with "True" or "False" from
	/// bool.ToString. Because each call returns a fresh instance, callers can Add event-specific
	/// keys without touching other events. Adding "Guest" again would throw ArgumentException.
	/// </summary>
	private static Dictionary<string, string> GetABGroupName()
	{
		return new Dictionary<string, string> { { "Guest", GameSpyUtils.IsUserAGuest().ToString() } };
	}

	/// <summary>
	/// Truncates to MAX_ID_LENGTH. A 40-character id becomes its first 32 characters, and shorter
	/// ids pass through unchanged. A null id throws NullReferenceException on Length.
	/// </summary>
	private static string AdjustStringLength(string id)
	{
		if (id.Length > MAX_ID_LENGTH)
		{
			id = id.Substring(0, MAX_ID_LENGTH);
		}
		return id;
	}

	/// <summary>
	/// Reports a finished purchase four ways: CFlurry IAP_COMPLETED, Kontagent revenue plus a
	/// monetization event, a Kontagent economy IAP_SUCCESS event carrying the purchase place, and
	/// MatRevenueTracking with the price as a double.
	/// </summary>
	public static void IAPCompleted(decimal price, int amount, string id, string currency, int level, string iapPlace)
	{
		int equippedDeckCost = GetEquippedDeckCost();
		int spenderLevel = GetSpenderLevel();
		int gamespyID = GetGamespyID();
		string lastMissionCompleted = GetLastMissionCompleted();
		string eventName = "IAP_COMPLETED";
		Dictionary<string, object> obj = new Dictionary<string, object>();
		obj.Add("Price", price);
		obj.Add("Amount", amount);
		obj.Add("IAP Name", id);
		obj.Add("Currency", currency);
		obj.Add("Player Level", level);
		obj.Add("Spender Level", spenderLevel);
		obj.Add("Last mission completed", lastMissionCompleted);
		obj.Add("GamespayID", gamespyID);
		obj.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent(eventName, obj);

		// Price in hundredths, truncated toward zero by the decimal-to-int conversion. For
		// example, 4.99 gives 499 and 4.999 also gives 499. A product beyond int range throws
		// OverflowException.
		int revenue = (int)(price * 100m);
		Dictionary<string, string> abName = GetABGroupName();
		Zenmetor.Kontagent.Kontagent.RevenueTracking(revenue);
		Zenmetor.Kontagent.Kontagent.LogEvent("monetization_transaction", "Monetization", "Transaction", null, level, revenue, abName);

		// A fresh dictionary is fetched so that "place" goes only into the IAP_SUCCESS event and
		// not into the dictionary already handed to the monetization event.
		abName = GetABGroupName();
		// A null or empty place is reported as "game".
		if (string.IsNullOrEmpty(iapPlace))
		{
			iapPlace = "game";
		}
		abName.Add("place", iapPlace);
		// Kontagent receives the id cut to 32 characters, while the CFlurry event above received
		// it in full.
		Zenmetor.Kontagent.Kontagent.LogEvent(AdjustStringLength(id), "Economy", "IAP_SUCCESS", null, level, revenue, abName);

		MatRevenueTracking.TrackRevenue((double)price);
	}

	/// <summary>
	/// Carries the same CFlurry fields as a completed purchase plus "Reason", but without the last
	/// mission. The Kontagent event gets neither the reason nor the place.
	/// </summary>
	public static void IAPFailed(decimal price, int amount, string id, string currency, int level, string reason)
	{
		int equippedDeckCost = GetEquippedDeckCost();
		int spenderLevel = GetSpenderLevel();
		int gamespyID = GetGamespyID();
		string eventName = "IAP_FAILED";
		Dictionary<string, object> obj = new Dictionary<string, object>();
		obj.Add("Price", price);
		obj.Add("Amount", amount);
		obj.Add("IAP Name", id);
		obj.Add("Currency", currency);
		obj.Add("Player Level", level);
		obj.Add("Reason", reason);
		obj.Add("Spender Level", spenderLevel);
		obj.Add("GamespayID", gamespyID);
		obj.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent(eventName, obj);
		Zenmetor.Kontagent.Kontagent.LogEvent(AdjustStringLength(id), "Economy", "IAP_FAILED", null, level, (int)(price * 100m), GetABGroupName());
	}

	/// <summary>
	/// Same shape as the buy-click event. The Kontagent subtype "IAP_CANCELLED" differs from the
	/// CFlurry event name "IAP_PURCHASE_CANCELLED".
	/// </summary>
	public static void IAPPurchaseCancelled(decimal price, int amount, string id, string currency, int level)
	{
		int equippedDeckCost = GetEquippedDeckCost();
		int spenderLevel = GetSpenderLevel();
		int gamespyID = GetGamespyID();
		string lastMissionCompleted = GetLastMissionCompleted();
		string eventName = "IAP_PURCHASE_CANCELLED";
		Dictionary<string, object> obj = new Dictionary<string, object>();
		obj.Add("Price", price);
		obj.Add("Amount", amount);
		obj.Add("IAP Name", id);
		obj.Add("Currency", currency);
		obj.Add("Player Level", level);
		obj.Add("Spender Level", spenderLevel);
		obj.Add("Last mission completed", lastMissionCompleted);
		obj.Add("GamespayID", gamespyID);
		obj.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent(eventName, obj);
		Zenmetor.Kontagent.Kontagent.LogEvent(AdjustStringLength(id), "Economy", "IAP_CANCELLED", null, level, (int)(price * 100m), GetABGroupName());
	}

	/// <summary>
	/// The Kontagent subtype is "IAP_CLICKED", while the CFlurry name is "IAP_BUY_CLICKED". As in
	/// every IAP method, the amount in hundredths is passed to Kontagent.
	/// </summary>
	public static void IAPBuyClicked(decimal price, int amount, string id, string currency, int level)
	{
		int equippedDeckCost = GetEquippedDeckCost();
		int spenderLevel = GetSpenderLevel();
		int gamespyID = GetGamespyID();
		string lastMissionCompleted = GetLastMissionCompleted();
		string eventName = "IAP_BUY_CLICKED";
		Dictionary<string, object> obj = new Dictionary<string, object>();
		obj.Add("Price", price);
		obj.Add("Amount", amount);
		obj.Add("IAP Name", id);
		obj.Add("Currency", currency);
		obj.Add("Player Level", level);
		obj.Add("Spender Level", spenderLevel);
		obj.Add("Last mission completed", lastMissionCompleted);
		obj.Add("GamespayID", gamespyID);
		obj.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent(eventName, obj);
		Zenmetor.Kontagent.Kontagent.LogEvent(AdjustStringLength(id), "Economy", "IAP_CLICKED", null, level, (int)(price * 100m), GetABGroupName());
	}

	/// <summary>
	/// Here the Kontagent subtype and the CFlurry event name are both "IAP_VALIDATION_FAILED".
	/// </summary>
	public static void IAPValidationFailed(decimal price, int amount, string id, string currency, int level)
	{
		int equippedDeckCost = GetEquippedDeckCost();
		int spenderLevel = GetSpenderLevel();
		int gamespyID = GetGamespyID();
		string lastMissionCompleted = GetLastMissionCompleted();
		string eventName = "IAP_VALIDATION_FAILED";
		Dictionary<string, object> obj = new Dictionary<string, object>();
		obj.Add("Price", price);
		obj.Add("Amount", amount);
		obj.Add("IAP Name", id);
		obj.Add("Currency", currency);
		obj.Add("Player Level", level);
		obj.Add("Spender Level", spenderLevel);
		obj.Add("Last mission completed", lastMissionCompleted);
		obj.Add("GamespayID", gamespyID);
		obj.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent(eventName, obj);
		Zenmetor.Kontagent.Kontagent.LogEvent(AdjustStringLength(id), "Economy", "IAP_VALIDATION_FAILED", null, level, (int)(price * 100m), GetABGroupName());
	}

	/// <summary>
	/// Logs an opened store pack with the card it awarded. CFlurry gets an event named by the
	/// currency paid, and Kontagent gets one event carrying the awarded card id as "pack_result".
	/// </summary>
	public static void StorePackPurchased(DataPack packInfo, CardGangster rewardCard, int level, string categoryName)
	{
		int equippedDeckCost = GetEquippedDeckCost();
		int spenderLevel = GetSpenderLevel();
		int gamespyID = GetGamespyID();
		string lastMissionCompleted = GetLastMissionCompleted();
		Dictionary<string, object> obj = new Dictionary<string, object>();
		obj.Add("Pack name", packInfo.id);
		obj.Add("Player Level", level);
		obj.Add("Spender Level", spenderLevel);
		obj.Add("Last mission completed", lastMissionCompleted);
		obj.Add("GamespayID", gamespyID);
		obj.Add("DeckCost", equippedDeckCost);
		obj.Add("Card Awarded", rewardCard.data.id);
		// The chain uses the first positive cost among soft, hard and points. For example, a pack
		// costing 0 soft and 100 hard logs STORE_HC_PACK_PURCHASED with "Pack price" 100. If all
		// three are zero, no CFlurry event is sent, but the Kontagent event below still is.
		if (packInfo.cost.soft > 0)
		{
			obj.Add("Pack price", packInfo.cost.soft);
			CFlurry.LogEvent("STORE_SC_PACK_PURCHASED", obj);
		}
		else if (packInfo.cost.hard > 0)
		{
			obj.Add("Pack price", packInfo.cost.hard);
			CFlurry.LogEvent("STORE_HC_PACK_PURCHASED", obj);
		}
		else if (packInfo.cost.points > 0)
		{
			obj.Add("Pack price", packInfo.cost.points);
			CFlurry.LogEvent("STORE_SP_PACK_PURCHASED", obj);
		}
		Dictionary<string, string> abName = GetABGroupName();
		abName.Add("pack_result", rewardCard.data.id);
		// The pack id is passed untruncated, unlike the IAP ids, and the category name becomes the
		// subtype.
		Zenmetor.Kontagent.Kontagent.LogEvent(packInfo.id, "PACK_CONSUMABLE_PURCHASED", categoryName, null, level, null, abName);
	}

	/// <summary>
	/// A null or empty analytic id skips both the CFlurry and the Kontagent event, so tutorial
	/// steps without an id are not reported.
	/// </summary>
	public static void TutorialEventCompleted(string analyticID, int level)
	{
		if (!string.IsNullOrEmpty(analyticID))
		{
			int gamespyID = GetGamespyID();
			int equippedDeckCost = GetEquippedDeckCost();
			string eventName = "TUTORIAL_EVENT_COMPLETED";
			Dictionary<string, object> obj = new Dictionary<string, object>();
			obj.Add("Tutorial step id", analyticID);
			obj.Add("GamespayID", gamespyID);
			obj.Add("DeckCost", equippedDeckCost);
			CFlurry.LogEvent(eventName, obj);
			Zenmetor.Kontagent.Kontagent.LogEvent(analyticID, "TUTORIAL_STEP_COMPLETED", null, null, level, null, GetABGroupName());
		}
	}

	/// <summary>
	/// Sends CFlurry only, with a fixed "Name" value and the deck cost; there is no player level or
	/// profile id.
	/// </summary>
	public static void TutorialCompleted()
	{
		int equippedDeckCost = GetEquippedDeckCost();
		string eventName = "TUTORIAL_COMPLETED";
		Dictionary<string, object> obj = new Dictionary<string, object>();
		obj.Add("Name", "Tutorial completed");
		obj.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent(eventName, obj);
	}

	/// <summary>
	/// Starting dictionary for the mission events, holding "Mission" as the current combat id of
	/// the house. Callers check that the house is not null before calling.
	/// </summary>
	private static Dictionary<string, object> CreateFightData(CardHouse house)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Mission", house.GetCurrentCombat().id);
		return dictionary;
	}

	/// <summary>
	/// Each key embeds a running index and the reward id, so repeated ids do not collide on Add.
	/// For example, two rewards both with id "gun" give "Rewards 0 gun" and "Rewards 1 gun". A null
	/// list adds nothing.
	/// </summary>
	private static void FillRewards(List<DataItem> rewards, Dictionary<string, object> dict)
	{
		if (rewards != null)
		{
			int num = 0;
			foreach (DataItem reward in rewards)
			{
				string key = "Rewards " + num + " " + reward.id;
				dict.Add(key, reward.id);
				num++;
			}
		}
	}

	/// <summary>
	/// Adds only the positive components, so a Money of all zeros adds no keys and a reward of 50
	/// soft and 0 hard adds only "Soft money".
	/// </summary>
	private static void FillMoney(Money money, Dictionary<string, object> dict)
	{
		if (money.soft > 0)
		{
			dict.Add("Soft money", money.soft);
		}
		if (money.hard > 0)
		{
			dict.Add("Hard money", money.hard);
		}
		if (money.points > 0)
		{
			dict.Add("Social points", money.points);
		}
	}

	/// <summary>
	/// Splits deck power into the part without the friend card and the friend's share. For example,
	/// a total of 1200 and 1000 without the friend gives deck_power "1000", friend_power "200" and
	/// sum_power "1200".
	/// </summary>
	private static void AddDeckPower(Dictionary<string, string> dict)
	{
		int deckPower = GameManager.instance.profile.gangsterDeck.GetDeckPower();
		int deckPowerWithoutFriend = GameManager.instance.profile.gangsterDeck.GetDeckPowerWithoutFriend();
		dict.Add("deck_power", deckPowerWithoutFriend.ToString());
		dict.Add("friend_power", (deckPower - deckPowerWithoutFriend).ToString());
		dict.Add("sum_power", deckPower.ToString());
	}

	/// <summary>
	/// A null house returns before anything is logged and before the start time is stored, leaving
	/// any earlier start time in place.
	/// </summary>
	public static void PveFightStarted(CardHouse house, DateTime time, int level, int waveNumber)
	{
		if (house == null)
		{
			return;
		}
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		Dictionary<string, object> obj = CreateFightData(house);
		obj.Add("Player level", level);
		// CFlurry gets the start time as text here, while the DateTime object itself is stored
		// below and later logged as an object by the failed and completed events.
		obj.Add("Time Mission Started", time.ToString());
		obj.Add("Wave number", waveNumber);
		obj.Add("GamespayID", gamespyID);
		obj.Add("DeckCost", equippedDeckCost);
		// The indexer assignment overwrites the start of any previous fight.
		Zenmetor.ABTesting.ABTesting.parameters[TimeMissionStarted] = time;
		CFlurry.LogEvent("PVE_FIGHT_STARTED", obj);
		Dictionary<string, string> abName = GetABGroupName();
		abName.Add("combat_id", house.GetCurrentCombat().id);
		// Passing true includes the friend slot as "card_friend" when it holds a card.
		CreateDeckDataParameters(abName, true);
		Zenmetor.Kontagent.Kontagent.LogEvent("STARTED", "MISSION_STARTED", null, null, level, null, abName);
	}

	public static void PveFightFailed(CardHouse house, int level, int reviveCount, int wavesCompleted)
	{
		if (house == null)
		{
			return;
		}
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		Dictionary<string, object> obj = CreateFightData(house);
		obj.Add("Player level", level);
		// Reads the start time stored by PveFightStarted for this fight.
		obj.Add("Time Mission Started", Zenmetor.ABTesting.ABTesting.parameters[GameAnalytics.TimeMissionStarted]);
		obj.Add("Revive Count", reviveCount);
		obj.Add("Waves Completed", wavesCompleted);
		obj.Add("GamespayID", gamespyID);
		obj.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent("PVE_FIGHT_FAILED", obj);
		Dictionary<string, string> abName = GetABGroupName();
		abName.Add("combat_id", house.GetCurrentCombat().id);
		CreateDeckDataParameters(abName, true);
		// Deck power is added only to the failed and completed mission events, not to the started
		// one.
		AddDeckPower(abName);
		Zenmetor.Kontagent.Kontagent.LogEvent("FAILED", "MISSION_FAILED", null, null, level, null, abName);
	}

	/// <summary>
	/// Writes the five deck slots into the dictionary. Slot 0 is written as "card_leader", slots 1
	/// to 3 as numbered cards, and slot 4 as "card_friend" when addFriendCard is true. Each value
	/// is "id (level)". A null deck adds nothing.
	/// </summary>
	private static void CreateDeckDataParameters(Dictionary<string, string> dict, bool addFriendCard)
	{
		GangsterDeck gangsterDeck = GameManager.instance.profile.gangsterDeck;
		if (gangsterDeck != null)
		{
			int num = 1;
			for (int i = 0; i <= 4; i++)
			{
				// The as-cast turns a missing or non-gangster card into null, which is then
				// treated as an empty slot.
				CardGangster cardGangster = gangsterDeck[i] as CardGangster;
				if (cardGangster != null)
				{
					string value = cardGangster.data.id + " (" + cardGangster.level + ")";
					if (i == 0)
					{
						dict.Add("card_leader", value);
					}
					else if (i == 4)
					{
						if (addFriendCard)
						{
							dict.Add("card_friend", value);
						}
					}
					else
					{
						dict.Add("card_" + num.ToString(), value);
					}
					// num advances past the leader as well, so slot i from 1 to 3 is keyed
					// card_{i+1}. For example, a full deck gives card_leader, card_2, card_3 and
					// card_4.
					num++;
				}
				else if (i < 4)
				{
					dict.Add("card_" + num.ToString(), "empty");
					num++;
				}
			}
		}
	}

	/// <summary>
	/// The reward money goes to CFlurry through FillMoney. Only the soft part reaches Kontagent as
	/// "sc_reward", and the XP reaches it as "XP_Added".
	/// </summary>
	public static void PveFightCompleted(CardHouse house, Money addedMoney, int addedXP, int level, int reviveCount, int wavesCompleted)
	{
		if (house == null)
		{
			return;
		}
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		Dictionary<string, object> dictionary = CreateFightData(house);
		FillMoney(addedMoney, dictionary);
		dictionary.Add("XP", addedXP);
		dictionary.Add("Player level", level);
		dictionary.Add("Time Mission Started", Zenmetor.ABTesting.ABTesting.parameters[TimeMissionStarted]);
		dictionary.Add("Revive Count", reviveCount);
		dictionary.Add("GamespayID", gamespyID);
		dictionary.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent("PVE_FIGHT_COMPLETED", dictionary);
		Dictionary<string, string> abName = GetABGroupName();
		abName.Add("sc_reward", addedMoney.soft.ToString());
		abName.Add("XP_Added", addedXP.ToString());
		abName.Add("combat_id", house.GetCurrentCombat().id);
		CreateDeckDataParameters(abName, true);
		AddDeckPower(abName);
		Zenmetor.Kontagent.Kontagent.LogEvent("COMPLETED", "MISSION_COMPLETED", null, null, level, null, abName);
	}

	/// <summary>
	/// CFlurry only. The action enum value is boxed into the dictionary as it is.
	/// </summary>
	public static void PveOutOfEnergy(string location, string mission, PopupAddEnergy.ActionType action, int amount, int level)
	{
		int spenderLevel = GetSpenderLevel();
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		string eventName = "PVE_OUT_OF_ENERGY";
		Dictionary<string, object> obj = new Dictionary<string, object>();
		obj.Add("Location", location);
		obj.Add("Mission", mission);
		obj.Add("Action", action);
		obj.Add("Amount", amount);
		obj.Add("Player Level", level);
		obj.Add("Spender Level", spenderLevel);
		obj.Add("GamespayID", gamespyID);
		obj.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent(eventName, obj);
	}

	/// <summary>
	/// The money is spread over per-currency keys by FillMoney, and Kontagent gets a bare LEVEL_UP
	/// event with the guest flag.
	/// </summary>
	public static void LevelAchieved(Money money, int level, string timeSinceLastLevelUp)
	{
		int spenderLevel = GetSpenderLevel();
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		FillMoney(money, dictionary);
		dictionary.Add("Time since last level up", timeSinceLastLevelUp);
		dictionary.Add("Player Level", level);
		dictionary.Add("Spender Level", spenderLevel);
		dictionary.Add("GamespayID", gamespyID);
		dictionary.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent("LEVEL_ACHIEVED", dictionary);
		Zenmetor.Kontagent.Kontagent.LogEvent("LEVEL_UP", "LEVEL_UP", null, null, level, null, GetABGroupName());
	}

	/// <summary>
	/// CFlurry only, describing a level-up of one gangster card through feeding other cards.
	/// </summary>
	public static void CharacterLeveled(CardGangster gangster, string feederCards, int level, float xpGained, float boostedXP)
	{
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Character name", gangster.data.id);
		// The reported character level is one below gangster.level, while "Levels Gained" carries
		// gangster.level itself. A card now at level 5 is logged with 4 and 5.
		dictionary.Add("Character level", gangster.level - 1);
		dictionary.Add("Player level", level);
		dictionary.Add("Feeder Cards", feederCards);
		dictionary.Add("Boost Triggered", boostedXP);
		dictionary.Add("XP gained", xpGained);
		dictionary.Add("Levels Gained", gangster.level);
		dictionary.Add("GamespayID", gamespyID);
		dictionary.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent("CHARACTER_LEVELED", dictionary);
	}

	public static void CharacterEvolved(CardGangster gangster, int level, string evolveCards)
	{
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Character name", gangster.data.id);
		dictionary.Add("Character level", gangster.level);
		dictionary.Add("Player level", level);
		dictionary.Add("Evolve cards", evolveCards);
		dictionary.Add("GamespayID", gamespyID);
		dictionary.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent("CHARACTER_EVOLVED", dictionary);
	}

	public static void CharacterTrained(CardGangster gangster, int level, string trainingCards)
	{
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Character name", gangster.data.id);
		dictionary.Add("Character level", gangster.level);
		dictionary.Add("Damage", gangster.damage);
		dictionary.Add("Health", gangster.health);
		dictionary.Add("Player level", level);
		dictionary.Add("Training cards", trainingCards);
		dictionary.Add("GamespayID", gamespyID);
		dictionary.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent("CHARACTER_TRAINED", dictionary);
	}

	/// <summary>
	/// The sale value comes from the card's sellCost, added per currency by FillMoney, so a zero
	/// component is left out.
	/// </summary>
	public static void CharacterSold(CardGangster gangster, int level)
	{
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Character name", gangster.data.id);
		dictionary.Add("Character level", gangster.level);
		FillMoney(gangster.sellCost, dictionary);
		dictionary.Add("Player level", level);
		dictionary.Add("GamespayID", gamespyID);
		dictionary.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent("CHARACTER_SOLD", dictionary);
	}

	/// <summary>
	/// The screen name is cut to 32 characters before both events, so CFlurry and Kontagent see the
	/// same value.
	/// </summary>
	public static void AddCurrency(string screenName, int level)
	{
		screenName = GameAnalytics.AdjustStringLength(screenName);
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		int spenderLevel = GetSpenderLevel();
		string lastMissionCompleted = GetLastMissionCompleted();
		string eventName = "ADD_CURRENCY";
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Screen Name", screenName);
		dictionary.Add("Player Level", level);
		dictionary.Add("Spender Level", spenderLevel);
		dictionary.Add("Last mission completed", lastMissionCompleted);
		dictionary.Add("GamespayID", gamespyID);
		dictionary.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent(eventName, dictionary);
		Zenmetor.Kontagent.Kontagent.LogEvent("IAP_Clicked", "ADD_CURRENCY", screenName, null, level, null, GetABGroupName());
	}

	/// <summary>
	/// CFlurry only, with the screen name untruncated, unlike AddCurrency.
	/// </summary>
	public static void AddEnergy(string screenName, int level)
	{
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		int spenderLevel = GetSpenderLevel();
		string eventName = "ADD_ENERGY";
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Screen Name", screenName);
		dictionary.Add("Player Level", level);
		dictionary.Add("Spender Level", spenderLevel);
		dictionary.Add("GamespayID", gamespyID);
		dictionary.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent(eventName, dictionary);
	}

	/// <summary>
	/// The token goes to CFlurry under "PushToken" and to Kontagent under "id" alongside the guest
	/// flag.
	/// </summary>
	public static void PushTokenReceived(string token, int level)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("PushToken", token);
		CFlurry.LogEvent("PUSH_TOKEN", dictionary);
		Dictionary<string, string> abName = GetABGroupName();
		abName.Add("id", token);
		Zenmetor.Kontagent.Kontagent.LogEvent("ID", "PUSH_TOKEN", null, null, level, null, abName);
	}

	public static void HomescreenTapjoyPressed(int level)
	{
		int spenderLevel = GetSpenderLevel();
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		string eventName = "HOMESCREEN_TAPJOY_PRESSED";
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Player Level", level);
		dictionary.Add("Spender Level", spenderLevel);
		dictionary.Add("GamespayID", gamespyID);
		dictionary.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent(eventName, dictionary);
	}

	/// <summary>
	/// Reports hard currency gained from one source to CFlurry with the running total, and to
	/// Kontagent under SinkSource with a subtype chosen from the source.
	/// </summary>
	private static void HCEarned(string source, int amount, int level, int hcTotal)
	{
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		string lastMissionCompleted = GetLastMissionCompleted();
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Source", source);
		dictionary.Add("Amount", amount);
		dictionary.Add("Player Level", level);
		dictionary.Add("HC Total", hcTotal);
		dictionary.Add("Last mission completed", lastMissionCompleted);
		dictionary.Add("GamespayID", gamespyID);
		dictionary.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent("HC_EARNED", dictionary);
		// Matching is ordinal and case-sensitive. The three recognised sources use the event name
		// "Source" and their own subtype. Any other source, such as "Battle_reward" from
		// FightCompleted, becomes the event name itself with subtype HC_GAME. A null source throws
		// NullReferenceException.
		if (source.Equals("IAP"))
		{
			Zenmetor.Kontagent.Kontagent.LogEvent("Source", SinkSource, "HC_IAP", null, level, amount, GetABGroupName());
		}
		else if (source.Equals("Tapjoy"))
		{
			Zenmetor.Kontagent.Kontagent.LogEvent("Source", SinkSource, "HC_TAPJOY", null, level, amount, GetABGroupName());
		}
		else if (source.Equals("AdColony"))
		{
			Zenmetor.Kontagent.Kontagent.LogEvent("Source", SinkSource, "HC_ADCOLONY", null, level, amount, GetABGroupName());
		}
		else
		{
			Zenmetor.Kontagent.Kontagent.LogEvent(source, SinkSource, "HC_GAME", null, level, amount, GetABGroupName());
		}
	}

	/// <summary>
	/// Unlike hard currency, soft currency always uses subtype "SC", whatever the source, and the
	/// source appears only in the CFlurry event.
	/// </summary>
	private static void SCEarned(string source, int amount, int level, int scTotal)
	{
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		string lastMissionCompleted = GetLastMissionCompleted();
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Source", source);
		dictionary.Add("Amount", amount);
		dictionary.Add("Player Level", level);
		dictionary.Add("SC Total", scTotal);
		dictionary.Add("Last mission completed", lastMissionCompleted);
		dictionary.Add("GamespayID", gamespyID);
		dictionary.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent("SC_EARNED", dictionary);
		Zenmetor.Kontagent.Kontagent.LogEvent("Source", SinkSource, "SC", null, level, amount, GetABGroupName());
	}

	/// <summary>
	/// Points go to Kontagent only, under their own "RESPECT_POINTS" category instead of
	/// SinkSource.
	/// </summary>
	private static void PointsEarned(int amount, int level)
	{
		Zenmetor.Kontagent.Kontagent.LogEvent("Source", "RESPECT_POINTS", "Respect_Points", null, level, amount, GetABGroupName());
	}

	/// <summary>
	/// Splits one Money into separate events per positive component, pairing each with the same
	/// component of the total. For example, amount soft 100, hard 0, points 5 calls SCEarned with
	/// 100 and PointsEarned with 5, and skips HCEarned.
	/// </summary>
	public static void MoneyEarned(string source, Money amount, int level, Money total)
	{
		if (amount.soft > 0)
		{
			SCEarned(source, amount.soft, level, total.soft);
		}
		if (amount.hard > 0)
		{
			HCEarned(source, amount.hard, level, total.hard);
		}
		if (amount.points > 0)
		{
			PointsEarned(amount.points, level);
		}
	}

	/// <summary>
	/// The amount is negated so that sinks carry negative values: spending 50 soft logs -50.
	/// </summary>
	public static void SCSpend(int amount, int level, string itemName)
	{
		Dictionary<string, string> abName = GetABGroupName();
		abName.Add("item_name", itemName);
		Zenmetor.Kontagent.Kontagent.LogEvent("Sink", SinkSource, "SC", null, level, -amount, abName);
	}

	private static void HCSpend(int amount, int level, string itemName)
	{
		Dictionary<string, string> abName = GetABGroupName();
		abName.Add("item_name", itemName);
		Zenmetor.Kontagent.Kontagent.LogEvent("Sink", SinkSource, "HC", null, level, -amount, abName);
	}

	private static void PointsSpend(int amount, int level, string itemName)
	{
		Dictionary<string, string> abName = GetABGroupName();
		abName.Add("item_name", itemName);
		Zenmetor.Kontagent.Kontagent.LogEvent("Sink", "RESPECT_POINTS", "Respect_Points", null, level, -amount, abName);
	}

	/// <summary>
	/// Splits a spend like MoneyEarned does. Only positive components are logged, each under the
	/// same item name.
	/// </summary>
	public static void MoneySpend(Money amount, int level, string itemName)
	{
		if (amount.soft > 0)
		{
			SCSpend(amount.soft, level, itemName);
		}
		if (amount.hard > 0)
		{
			HCSpend(amount.hard, level, itemName);
		}
		if (amount.points > 0)
		{
			PointsSpend(amount.points, level, itemName);
		}
	}

	/// <summary>
	/// Kontagent only. The item name becomes the event name and the game part the subtype.
	/// </summary>
	public static void HCConsumablePurchased(string itemName, string gamePart, int level, int amount)
	{
		Zenmetor.Kontagent.Kontagent.LogEvent(itemName, "HC_CONSUMABLE_PURCHASED", gamePart, null, level, amount, GetABGroupName());
	}

	/// <summary>
	/// Extra keys depend on an exact, case-sensitive process string. "TRAIN" adds the gangster id
	/// and level, "EVOLVE" adds the id, and any other value adds none. A null process throws
	/// NullReferenceException.
	/// </summary>
	public static void SCConsumablePurchased(CardGangster gangster, string process, int level, int amount)
	{
		Dictionary<string, string> abName = GetABGroupName();
		if (process.Equals("TRAIN"))
		{
			abName.Add("train_gangster_id", gangster.data.id.ToString());
			abName.Add("train_gangster_lvl", gangster.level.ToString());
		}
		if (process.Equals("EVOLVE"))
		{
			abName.Add("evolve_gangster_id", gangster.data.id);
		}
		Zenmetor.Kontagent.Kontagent.LogEvent(gangster.data.id, "SC_CONSUMABLE_PURCHASED", process, null, level, amount, abName);
	}

	public static void AbilityIconPressed(string name)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Name", name);
		CFlurry.LogEvent("ABILITY_ICON_PRESSED", dictionary);
	}

	/// <summary>
	/// Builds two dictionaries with the same keys because CFlurry takes object values and Kontagent
	/// takes string values. Neither of them includes the guest flag.
	/// </summary>
	public static void SendNetworkErrorInfo(string errorstring, string token, string nickname, string timestr, bool critical, int playerLevel)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("errorinfo", errorstring);
		dictionary.Add("token", token);
		dictionary.Add("nickname", nickname);
		dictionary.Add("time", timestr);
		// Maps true to "CRITICAL" and false to "NON-CRITICAL".
		dictionary.Add("critical", (!critical) ? "NON-CRITICAL" : "CRITICAL");
		CFlurry.LogEvent("NETWORK_ERROR_OCCURED", dictionary);
		Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
		dictionary2.Add("errorinfo", errorstring);
		dictionary2.Add("token", token);
		dictionary2.Add("nickname", nickname);
		dictionary2.Add("time", timestr);
		dictionary2.Add("critical", (!critical) ? "NON-CRITICAL" : "CRITICAL");
		Zenmetor.Kontagent.Kontagent.LogEvent("NetworkError", "NETWORK_ERROR_OCCURED", null, null, playerLevel, null, dictionary2);
	}

	/// <summary>
	/// Kontagent only, with a hand-built dictionary, so the guest flag is absent.
	/// </summary>
	public static void ErrorScreenShown(string token, string nickname, string timestr, bool critical, string errorCode, int playerLevel)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("token", token);
		dictionary.Add("nickname", nickname);
		dictionary.Add("time", timestr);
		dictionary.Add("critical", (!critical) ? "NON-CRITICAL" : "CRITICAL");
		dictionary.Add("errorcode", errorCode);
		Zenmetor.Kontagent.Kontagent.LogEvent("NetworkErrorCode", "NETWORK_ERROR_SCREEN_SHOWN", null, null, playerLevel, null, dictionary);
	}

	public static void CustomName(int customized)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Customized", customized);
		CFlurry.LogEvent("CUSTOM_NAME", dictionary);
	}

	public static void PvpCustomName(int level)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Player Level", level);
		CFlurry.LogEvent("PVP_CUSTOM_NAME", dictionary);
	}

	/// <summary>
	/// CFlurry only. The price arrives as a float, unlike the decimal prices of the IAP events.
	/// </summary>
	public static void StoreStats(string name, float price, string type, int level)
	{
		int spenderLevel = GetSpenderLevel();
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Pack name", name);
		dictionary.Add("Pack price", price);
		dictionary.Add("Pack type", type);
		dictionary.Add("Player Level", level);
		dictionary.Add("Spender Level", spenderLevel);
		dictionary.Add("GamespayID", gamespyID);
		dictionary.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent("STORE_STATS", dictionary);
	}

	public static void FriendRequested(string playerLeaderCard, int level)
	{
		int spenderLevel = GetSpenderLevel();
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Player Leader Card", playerLeaderCard);
		dictionary.Add("Player Level", level);
		dictionary.Add("Spender Level", spenderLevel);
		dictionary.Add("GamespayID", gamespyID);
		dictionary.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent("FRIEND_REQUESTED", dictionary);
	}

	public static void FriendAccepted(string playerLeaderCard, string playerNameAccepted, int numberOfFriends, int level)
	{
		int spenderLevel = GetSpenderLevel();
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Player Leader Card", playerLeaderCard);
		dictionary.Add("Player Level", level);
		dictionary.Add("Player Name Accepted", playerNameAccepted);
		dictionary.Add("Number of friends", numberOfFriends);
		dictionary.Add("Spender Level", spenderLevel);
		dictionary.Add("GamespayID", gamespyID);
		dictionary.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent("FRIEND_ACCEPTED", dictionary);
	}

	public static void FriendDenied(string playerLeaderCard, string playerNameRejected, int numberOfFriends, int level)
	{
		int spenderLevel = GetSpenderLevel();
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Player Leader Card", playerLeaderCard);
		dictionary.Add("Player Level", level);
		dictionary.Add("Player Name Rejected", playerNameRejected);
		dictionary.Add("Number of friends", numberOfFriends);
		dictionary.Add("Spender Level", spenderLevel);
		dictionary.Add("GamespayID", gamespyID);
		dictionary.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent("FRIEND_DENIED", dictionary);
	}

	/// <summary>
	/// CFlurry only, without the spender tier, profile id or deck cost that most events carry.
	/// </summary>
	public static void RevengeFightStarted(string opponentName, float opponentPower, string deckGangsters)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Name", opponentName);
		dictionary.Add("Power", opponentPower);
		dictionary.Add("Gangsters", deckGangsters);
		CFlurry.LogEvent("REVENGE_FIGHT_STARTED", dictionary);
	}

	public static void CharacterEquped(string gangsterName, int level)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Gangster id", gangsterName);
		dictionary.Add("Gangster level", level);
		CFlurry.LogEvent("CHARACTER_EQUPED", dictionary);
	}

	/// <summary>
	/// CFlurry only, recording the hard currency cost, the new inventory size and the number of
	/// characters held.
	/// </summary>
	public static void InventoryExpanded(int hcCost, int newSize, int gangsterCount, int level)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		int spenderLevel = GetSpenderLevel();
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		string lastMissionCompleted = GetLastMissionCompleted();
		dictionary.Add("HC Cost", hcCost);
		dictionary.Add("New Inventory Size", newSize);
		dictionary.Add("Player Level", level);
		dictionary.Add("Spender Level", spenderLevel);
		dictionary.Add("Number of characters", gangsterCount);
		dictionary.Add("Last mission completed", lastMissionCompleted);
		dictionary.Add("GamespayID", gamespyID);
		dictionary.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent("INVENTORY_EXPANDED", dictionary);
	}

	public static void ReviveUsed(string playerName, int level, string mission, int wavesCompleted)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		int spenderLevel = GetSpenderLevel();
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		string lastMissionCompleted = GetLastMissionCompleted();
		dictionary.Add("Player name", playerName);
		dictionary.Add("Player Level", level);
		dictionary.Add("Waves Completed", wavesCompleted);
		dictionary.Add("Mission", mission);
		dictionary.Add("Spender Level", spenderLevel);
		dictionary.Add("Last mission completed", lastMissionCompleted);
		dictionary.Add("GamespayID", gamespyID);
		dictionary.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent("REVIVE_USED", dictionary);
	}

	/// <summary>
	/// Each positive currency of the bonus gets its own key through FillMoney.
	/// </summary>
	public static void DailyBonus(Money bonus, int consecDays, int totalDays, int level)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		int spenderLevel = GetSpenderLevel();
		int gamespyID = GetGamespyID();
		int equippedDeckCost = GetEquippedDeckCost();
		FillMoney(bonus, dictionary);
		dictionary.Add("Consecutive Days", consecDays);
		dictionary.Add("Total Days", totalDays);
		dictionary.Add("Player Level", level);
		dictionary.Add("Spender Level", spenderLevel);
		dictionary.Add("GamespayID", gamespyID);
		dictionary.Add("DeckCost", equippedDeckCost);
		CFlurry.LogEvent("DAILY_BONUS", dictionary);
	}

	/// <summary>
	/// Kontagent only; the value argument is passed through unchanged.
	/// </summary>
	public static void LevelUpDistribution(int level, int value)
	{
		Zenmetor.Kontagent.Kontagent.LogEvent("LEVEL_UP_DISTRIBUTION", "LEVEL_UP_DISTRIBUTION", null, null, level, value, GetABGroupName());
	}

	/// <summary>
	/// Sent with null level, since this runs before a player level is given.
	/// </summary>
	public static void CreateNewUser(string nickName)
	{
		Dictionary<string, string> abName = GetABGroupName();
		abName.Add("nick_name", nickName);
		Zenmetor.Kontagent.Kontagent.LogEvent("NICKNAME", "NICKNAME_ENTERED", null, null, null, null, abName);
	}

	/// <summary>
	/// When "Weekly" occurs in the name, everything before it is dropped. For example,
	/// "District_Weekly_3" is logged as "Weekly_3", and names without it pass unchanged.
	/// </summary>
	public static void DistrictUnlock(string districtName, int level)
	{
		int num = districtName.IndexOf("Weekly");
		if (num != -1)
		{
			districtName = districtName.Substring(num);
		}
		Zenmetor.Kontagent.Kontagent.LogEvent(districtName, "DISTRICT_UNLOCKED", null, null, level, null, GetABGroupName());
	}

	/// <summary>
	/// An empty list logs nothing, and a null list throws. Ids are keyed from one: gangster_1_id,
	/// gangster_2_id, and so on.
	/// </summary>
	public static void GangsterReward(string combatName, List<string> gangsterData, int level)
	{
		if (gangsterData.Count <= 0)
		{
			return;
		}
		Dictionary<string, string> abName = GetABGroupName();
		int num = 1;
		foreach (string gangsterDatum in gangsterData)
		{
			string key = "gangster_" + num.ToString() + "_id";
			abName.Add(key, gangsterDatum);
			num++;
		}
		Zenmetor.Kontagent.Kontagent.LogEvent(combatName, "GANGSTERS_REWARD", null, null, level, null, abName);
	}

	/// <summary>
	/// The friend's leader is written "name(level)" with no space, unlike the deck cards. Passing
	/// false leaves the friend slot out of the deck data. The three methods that follow differ only
	/// in the event name.
	/// </summary>
	public static void FriendRequestSent(int playerLevel, int friendLevel, string friendLeader, int friendLeaderLevel)
	{
		Dictionary<string, string> abName = GetABGroupName();
		abName.Add("friends_rank", friendLevel.ToString());
		string value = string.Format("{0}({1})", friendLeader, friendLeaderLevel);
		abName.Add("friends_card", value);
		CreateDeckDataParameters(abName, false);
		Zenmetor.Kontagent.Kontagent.LogEvent("REQUEST_SENT", "FRIEND_REQUEST", null, null, playerLevel, null, abName);
	}

	public static void FriendRequestReceived(int playerLevel, int friendLevel, string friendLeader, int friendLeaderLevel)
	{
		Dictionary<string, string> abName = GetABGroupName();
		abName.Add("friends_rank", friendLevel.ToString());
		string value = string.Format("{0}({1})", friendLeader, friendLeaderLevel);
		abName.Add("friends_card", value);
		CreateDeckDataParameters(abName, false);
		Zenmetor.Kontagent.Kontagent.LogEvent("REQUEST_RECIEVED", "FRIEND_REQUEST", null, null, playerLevel, null, abName);
	}

	public static void FriendRequestAccepted(int playerLevel, int friendLevel, string friendLeader, int friendLeaderLevel)
	{
		Dictionary<string, string> abName = GetABGroupName();
		abName.Add("friends_rank", friendLevel.ToString());
		string value = string.Format("{0}({1})", friendLeader, friendLeaderLevel);
		abName.Add("friends_card", value);
		CreateDeckDataParameters(abName, false);
		Zenmetor.Kontagent.Kontagent.LogEvent("REQUEST_ACCEPTED", "FRIEND_REQUEST", null, null, playerLevel, null, abName);
	}

	public static void FriendRequestDeclined(int playerLevel, int friendLevel, string friendLeader, int friendLeaderLevel)
	{
		Dictionary<string, string> abName = GetABGroupName();
		abName.Add("friends_rank", friendLevel.ToString());
		string value = string.Format("{0}({1})", friendLeader, friendLeaderLevel);
		abName.Add("friends_card", value);
		CreateDeckDataParameters(abName, false);
		Zenmetor.Kontagent.Kontagent.LogEvent("REQUEST_DECLINED", "FRIEND_REQUEST", null, null, playerLevel, null, abName);
	}

	/// <summary>
	/// Unlike the friend-request events, no deck data is added. The subtype is "FRIEND" for a
	/// friend helper and "EXPLORER" otherwise.
	/// </summary>
	public static void HelperUsed(string compatName, int playerLevel, int friendLevel, string friendLeader, int friendLeaderLevel, bool isFriend)
	{
		Dictionary<string, string> abName = GetABGroupName();
		abName.Add("friends_rank", friendLevel.ToString());
		abName.Add("friends_card", string.Format("{0}({1})", friendLeader, friendLeaderLevel));
		string arg = ((!isFriend) ? "EXPLORER" : "FRIEND");
		Zenmetor.Kontagent.Kontagent.LogEvent(compatName, "HELPER_USE", arg, null, playerLevel, null, abName);
	}

	public static void FriendDeleted(int playerLevel, int friendLevel, string friendLeader, int friendLeaderLevel)
	{
		Dictionary<string, string> abName = GetABGroupName();
		abName.Add("friends_rank", friendLevel.ToString());
		string value = string.Format("{0}({1})", friendLeader, friendLeaderLevel);
		abName.Add("friends_card", value);
		CreateDeckDataParameters(abName, false);
		Zenmetor.Kontagent.Kontagent.LogEvent("FRIEND_DELETE", "FRIEND_DELETE", null, null, playerLevel, null, abName);
	}

	/// <summary>
	/// Entry point after a combat. On a win it reports the money gained, and for PVE fights with a
	/// house it records the mission and sends the completed event. On a loss it sends the failed
	/// event for PVE fights with a house.
	/// </summary>
	public static void FightCompleted(CombatResult result, Combat combat)
	{
		if (combat.WasVictory())
		{
			// Runs on every win, PVE or not, before LastMissionCompleted is updated below, so the
			// currency events report the previously won mission.
			MoneyEarned("Battle_reward", result.AddedMoney, GameManager.instance.profile.level, GameManager.instance.profile.money.ToMoney());
			if (result.Mode == BattleMode.PVE && result.House != null)
			{
				// Stored whatever the profile id, so later events see this mission even when the
				// completion event below is skipped.
				Zenmetor.ABTesting.ABTesting.parameters[LastMissionCompleted] = result.House.data.id;
				// The completion event is sent only for a profile id above zero, while the failure
				// branch below has no such check.
				if (GameSpyObject.GameSpy.account.Authenticate_ProfileId > 0)
				{
					PveFightCompleted(result.House, result.AddedMoney, result.addedXP, GameManager.instance.profile.level, combat.reviveCount, combat.wave);
				}
			}
		}
		else if (result.Mode == BattleMode.PVE && result.House != null)
		{
			PveFightFailed(result.House, GameManager.instance.profile.level, combat.reviveCount, combat.wave);
		}
	}

	/// <summary>
	/// Entry point at combat start, acting only in PVE mode. A null house makes PveFightStarted
	/// return early, but the helper event still runs.
	/// </summary>
	public static void FightStart(CombatResult result, Combat combat)
	{
		if (result.Mode == BattleMode.PVE)
		{
			int wavesNumber = combat.deckCreator.GetWavesNumber();
			PveFightStarted(result.House, DateTime.UtcNow, GameManager.instance.profile.level, wavesNumber);
			if (result.Partner != null)
			{
				string text = string.Empty;
				// Without a house or a current combat, the helper event is logged with an empty
				// combat id.
				DataCombat dataCombat = ((result.House == null) ? null : result.House.GetCurrentCombat());
				if (dataCombat != null)
				{
					text = dataCombat.id;
				}
				// The partner's leader card abilityLevel is passed as the friend leader level, and
				// the relation decides between FRIEND and EXPLORER.
				HelperUsed(text, GameManager.instance.profile.level, result.Partner.GetPlayerLevel(), result.Partner.GetLeaderCard().data.id, result.Partner.GetLeaderCard().abilityLevel, result.Partner.GetRelation() == Relation.FRIEND);
			}
		}
	}

	/// <summary>
	/// The float duration is widened to double and reported as a bracket string, with no extra
	/// dictionary.
	/// </summary>
	public static void BlockingLoadingScreenDuration(string action, float loadScreenDuration, int playerLevel)
	{
		Zenmetor.Kontagent.Kontagent.LogEvent("LoadingDuration", "BLOCKING_LOADING_DURATION", action, GetTimeInterval(loadScreenDuration), playerLevel, null, null);
	}

	public static void GamespyRequestDuration(string action, float requestDuration, int playerLevel)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		// The same 32-character cut that AdjustStringLength applies, applied here to the action
		// used as the subtype.
		if (action.Length > MAX_ID_LENGTH)
		{
			action = action.Substring(0, MAX_ID_LENGTH);
		}
		dictionary.Add("time_bracket", GetTimeInterval(requestDuration));
		Zenmetor.Kontagent.Kontagent.LogEvent("RequestDuration", "REQUEST_DURATION", action, GetTimeInterval(requestDuration), playerLevel, null, null);
	}

	public static void GameReload(int playerLevel)
	{
		Dictionary<string, string> abName = GetABGroupName();
		Zenmetor.Kontagent.Kontagent.LogEvent("RESTARTED", "GAME", null, null, playerLevel, null, abName);
	}

	/// <summary>
	/// Puts a duration into one of the brackets 0-2, 2-5, 5-10, 10-20, 20-30 and 30-60, or "60" at
	/// and above the last bound. For example, 7 seconds gives "5-10", 0.5 gives "0-2" and 75 gives
	/// "60".
	/// </summary>
	private static string GetTimeInterval(double seconds)
	{
		string result = null;
		int[] array = new int[7] { 0, 2, 5, 10, 20, 30, 60 };
		for (int i = 1; i < array.Length; i++)
		{
			// The first bound above seconds picks the bracket from the bound before it, so an
			// exact 10 falls in "10-20" and a negative value in "0-2".
			if (seconds < (double)array[i])
			{
				result = $"{array[i - 1]}-{array[i]}";
				break;
			}
		}
		// No bound was above the value, which happens at 60 seconds or more and also for NaN,
		// since every comparison with NaN is false.
		if (string.IsNullOrEmpty(result))
		{
			result = $"{array[array.Length - 1]}";
		}
		return result;
	}
}
