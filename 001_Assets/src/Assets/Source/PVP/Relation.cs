public enum Relation
{
    FRIEND,
    INVITED_FRIEND,
    EXPLORER
}
