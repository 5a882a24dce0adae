public enum SpecialMapTypes
{
	SPECIAL_WEEKLY,
	SPECIAL_ENHANCE,
	SPECIAL_EVO
}
