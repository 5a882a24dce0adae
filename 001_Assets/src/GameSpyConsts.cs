/*
 * Holds the shared keys, limits and tags used when building GameSpy records and messages, so
 * writers and readers name the same fields. The save writer in GameSpyObject uses the FIELD_ keys
 * as dictionary keys for one record write. It splits the serialized save across SAVE_FIELDS in
 * array order, with each part at most MAX_DATA_SIZE bytes.
 */
using UnityEngine;
using Zenmetor.Localization;

public static class GameSpyConsts
{
	//The maximum size of a save data entry in the gamespy dictionary.
	public const int MAX_DATA_SIZE = 8000;

	public const string FIELD_PLAYER_NAME = "player_name";
	public const string FIELD_PLAYER_LEVEL = "player_level";

	//these fields are part of document save, they are split into different fields because of gamespy limitations
	public const string FIELD_PLAYER_SAVE_PART1 = "player_save";
	public const string FIELD_PLAYER_SAVE_PART2 = "player_save_2";
	public const string FIELD_PLAYER_SAVE_PART3 = "player_save_3";
	public const string FIELD_PLAYER_SAVE_PART4 = "player_save_4";
	public const string FIELD_CONTESTED_SOFT = "contested_soft";
	
	/// <summary>
	/// Order matters: the first 8000 bytes go to index 0, the next 8000 to index 1, and so on, so
	/// four parts cap a save at 32,000 bytes. A 19,500-byte save fills the first three fields
	/// (8000, 8000, 3500) and sends the fourth empty.
	/// </summary>
	public static readonly string[] SAVE_FIELDS = new string[] {FIELD_PLAYER_SAVE_PART1,
																FIELD_PLAYER_SAVE_PART2,
																FIELD_PLAYER_SAVE_PART3,
																FIELD_PLAYER_SAVE_PART4
																};
	/// <summary>
	/// Added to the save only when the profile has a push token.
	/// </summary>
	public const string FIELD_PUSH_TOKEN = "push_token";

	public const string FIELD_HARD_CURRENCY = "hard_currency";

	public const string FIELD_IS_BANNED = "is_banned";
	
	/// <summary>
	/// Written with the server-synced time, and only when that time is ready.
	/// </summary>
	public const string FIELD_LAST_UPDATE_TIME = "last_update_time";
	
	public const string FIELD_LEADER_ID = "leader_id";
	public const string FIELD_LEADER_LEVEL = "leader_level";

	public const string FIELD_BUILD_TAG = "build_tag";
	
	public const string FIELD_DEVICE_ID = "device_id";

	/// <summary>
	/// Written only when the message manager's ack time differs from DateTime.MinValue.
	/// </summary>
	public const string FIELD_COOP_MSG_ACK_TIME = "coop_msg_ack_time";

	public const string FIELD_FRIEND_SLOTS_PURCHASED = "friend_slots_purchased";

	public const string FIELD_ABILITY_LEVEL = "ability_level";

	public const string FIELD_MESSAGE_TYPE_NAME = "message";
	public const string FIELD_MESSAGE_PAYLOAD_NAME = "message_text";
	
	public const string MESSAGE_TYPE_INVITE = "invite";
	public const string MESSAGE_TYPE_INVITE_ACCEPTED = "accept";
	public const string MESSAGE_TYPE_INVITE_DECLINE = "decline";
	public const string MESSAGE_TYPE_GIFT = "gift";
	public const string MESSAGE_TYPE_COOP_FRIEND = "coop_friend";
	public const string MESSAGE_TYPE_COOP_STRANGER = "coop_stranger";
	public const string MESSAGE_TYPE_TEXT = "text_message";
	public const string MESSAGE_TYPE_EVENT_ANNOUNCEMENT = "event_announcement";
	
	public const string GIFT_PARAM_XP = "xp";
    public const string GIFT_PARAM_HARD_CURRENCY = "hc";
    public const string GIFT_PARAM_SOFT_CURRENCY = "sc";
    public const string GIFT_PARAM_SOCIAL_POINTS = "sp";
    public const string GIFT_PARAM_PVP_ENERGY = "pvpEnergy";
    public const string GIFT_PARAM_PVE_ENERGY = "pveEnergy";
	public const string GIFT_PARAM_ITEM = "item";

	public const int DEFAULT_NAME_POSTFIX_LENGTH = 7;
	
	public const string PUSH_GROUP_MAP = "PUSH_MAP";
	public const string PUSH_GROUP_SERVER = "PUSH_SERVER";

	public const string WEEKLY_REGULAR_WINS = "weekly_regular_wins";
	public const string WEEKLY_WON_AS_HELPER = "weekly_won_as_helper";
	public const string WEEKLY_GANG_XP_GAINED = "weekly_gang_xp_gained";

	public const string FIELD_EVENT_SCORE_1 = "event_score_1";
	public const string FIELD_EVENT_SCORE_2 = "event_score_2";

	public const string FIELD_EVENT_SCORE_1_TIME = "event_score_1_time";
	public const string FIELD_EVENT_SCORE_2_TIME = "event_score_2_time";

	public const string VALID_LEADERCARD_PREFIX = "Tier";

}
