public enum Sides
{
	ATTACKER,
	DEFENDER
}
