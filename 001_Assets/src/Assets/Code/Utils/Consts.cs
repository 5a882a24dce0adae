using UnityEngine;

public static class Consts
{
	public const int VERSION_OF_SAVE = 1;

	public const string GAMESPY_GAME_NAME = "btg2";
	public const int GAMESPY_GAME_ID = 0;
	public const string GAMESPY_SECRET_KEY = "";
	public const string GAMESPY_ACCESS_KEY = "";
	public const int GAMESPY_PARTNER_CODE = 0;
	public const int GAMESPY_NAMESPACE_ID = 1;

	public const string STR_COLOR_TEXT_WHITE = "[#FFFFFF]";
	public const string STR_COLOR_TEXT_GRAY = "[#7F8A90]";
	public const string STR_COLOR_TEXT_RED = "[#FF2F04]";
	public const string STR_COLOR_TEXT_YELLOW = "[#FFCD2C]";
	public const string STR_COLOR_TEXT_LIGHT_GREEN = "[#19DB46]";
	public const string STR_COLOR_TEXT_LAZY_GREEN = "[#57DE9D]";
	public const string STR_COLOR_TEXT_XP_GREEN = "[#8CE83C]";
	public const string STR_COLOR_TEXT_LBPOINTS = "[#FFA42C]";
	public const string STR_COLOR_TEXT_PALE_RED = "[#E08A80]";
	public const string STR_COLOR_TEXT_PALE_YELLOW = "[#E0D480]";
	public const string STR_COLOR_TEXT_PALE_GREEN = "[#8AE080]";

	public const string STR_ICON_DMG = "\u0463";
	public const string STR_ICON_HP = "\u0467";
	public const string STR_ICON_STAR = "\u0461";

	public static readonly Color COLOR_TEXT_GRAY = new Color(0.498039f, 0.541176f, 0.564706f);
	public static readonly Color COLOR_TEXT_PARTNER_FRIEND = new Color(0.341f, 0.871f, 0.616f);
	public static readonly Color COLOR_TEXT_PARTNER_EXPLORER = new Color(1f, 0.804f, 0.173f);
	public static readonly Color COLOR_INFO_BACK = new Color(0f, 0f, 0f, 0.6f);
	public static readonly Color COLOR_INFO_BACK_FRIEND = new Color(0.1f, 0.45f, 0.25f, 0.8f);
	public static readonly Color COLOR_INFO_BACK_EXPLORER = new Color(0.5f, 0.38f, 0.05f, 0.8f);
}
