public enum INFO_TYPE
{
    LEVEL,
    DAMAGE,
    HEALTH,
    COST
}
