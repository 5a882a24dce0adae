/*
 * Holds health and damage multipliers for monsters and bosses plus an ability parameter. Each
 * defaults to 1 until FillFromTable reads it from the table.
 */
using UnityEngine;

[System.Serializable]
public class CombatRatio : IFillableFromTable
{	
	public float monstersHealth = 1;
	public float monstersDamage = 1;
	public float bossHealth = 1;
	public float bossDamage = 1;
	public float abilityParam = 1;
	
	bool IFillableFromTable.FillFromTable(Table table)
	{
		monstersHealth = table.GetFloatValue("monsters hp ratio");
		monstersDamage = table.GetFloatValue("monsters damage ratio");
		bossHealth = table.GetFloatValue("boss hp ratio");
		bossDamage = table.GetFloatValue("boss damage ratio");
		abilityParam = table.GetFloatValue("attack ability ratio");
		return true;
	}
}
