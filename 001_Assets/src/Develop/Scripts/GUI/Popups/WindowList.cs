public static class WindowList
{
    public const string PopupSimple = "PopupSimple";
    public const string PopupDailyBonus = "PopupDailyBonus";
    public const string PopupTimeRequestBlock = "PopupTimeRequestBlock";
}
