public enum SelectorState
{
    NONE,
    ATTACK,
    SUPPORT,
    ACTION
}
