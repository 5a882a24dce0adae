/*
 * Holds one combat's drop tables, read from a config row, and rolls which killed enemy leaves a
 * drop and what it becomes. CalculateDrop first passes a per-wave gate roll and rescales every
 * enemy's charChance so they sum to 100, either weighted by the DropCharChances filter or split
 * evenly. A single roll then walks the enemies, and the first whose share covers it drops itself,
 * an evolution item or a chest of soft money. GenerateMoneyDrop rolls chest money per wave without
 * enemies, and IsInEvo checks ids against the evolution filter. Wave-indexed arrays are read
 * through Combat.GetWaveValue.
 */
using System;
using UnityEngine;

[Serializable]
public class CombatDrop : IFillableFromTable
{
	private Filter filterEvoChances;

	private Filter filterCharChances;

	private float charChanceKoef = 1f;

	private float evoChance = 1f;

	/// <summary>
	/// With the single zero entry, no chest drops unless the table sets DropChestChance.
	/// </summary>
	private float[] chestChances = new float[1];

	private string[] chestSoft = new string[1]
	{
		"0s"
	};

	/// <summary>
	/// A negative per-wave chance, like this -1 default, skips the gate roll and the rescaling in
	/// CalculateGangstersDropChances.
	/// </summary>
	private float[] charChance = new float[1]
	{
		-1f
	};

	private float[] bossChance = new float[1]
	{
		-1f
	};

	public int[] maxLevels = new int[1];

	bool IFillableFromTable.FillFromTable(Table table)
	{
		charChanceKoef = table.GetFloatValue("DropCharChanceKoef");
		evoChance = table.GetFloatValue("DropEvoChance");
		// Optional columns: an empty cell keeps the field's default.
		if (table.GetValue("DropChestChance") != string.Empty)
		{
			chestChances = table.GetFloatArrayValue("DropChestChance");
		}
		if (table.GetValue("DropChestSoft") != string.Empty)
		{
			chestSoft = table.GetArrayValue("DropChestSoft");
		}
		if (table.GetValue("DropCharChance") != string.Empty)
		{
			charChance = table.GetFloatArrayValue("DropCharChance");
		}
		if (table.GetValue("DropChanceBoss") != string.Empty)
		{
			bossChance = table.GetFloatArrayValue("DropChanceBoss");
		}
		if (table.GetValue("MaxDropLvl") != string.Empty)
		{
			maxLevels = table.GetIntArrayValue("MaxDropLvl");
		}
		if (table.GetValue("DropEvoChances") != string.Empty)
		{
            // Newlines are turned into spaces before the filter text is parsed.
            filterEvoChances = new Filter(table.GetValue("DropEvoChances").Replace('\n', ' '), "CombatDrop.filterEvoChances");
		}
		if (table.GetValue("DropCharChances") != string.Empty)
		{
            filterCharChances = new Filter(table.GetValue("DropCharChances").Replace('\n', ' '), "CombatDrop.filterCharChances");
		}
		return true;
	}

	public void CalculateDrop(Gangster[] gangsters, Combat combat)
	{
		GangsterDrop[] array = new GangsterDrop[gangsters.Length];
		for (int i = 0; i < gangsters.Length; i++)
		{
			// Null entries keep the slots aligned with the gangster array. Both loops skip them.
			array[i] = (gangsters[i] ? gangsters[i].drop : null);
		}
		CalculateDrop(array, combat.wave, combat.IsBossWave(), combat.enemyDesc.evoDropChances);
	}

	public void CalculateDrop(GangsterDrop[] gangsterDrops, int wave, bool bossWave, Filter enemyEvoDropChances)
	{
		if (!CalculateGangstersDropChances(gangsterDrops, wave, bossWave))
		{
			return;
		}
		// One roll is spent across the enemies in order. With shares 50, 30 and 20 and a roll of
		// 65, the roll passes the first enemy and falls to 15, which lands within the second
		// enemy's 30.
		float num = UnityEngine.Random.Range(0f, 100f);
		foreach (GangsterDrop gangsterDrop in gangsterDrops)
		{
			if (gangsterDrop == null)
			{
				continue;
			}
			float num2 = gangsterDrop.charChance * charChanceKoef;
			if (num < num2)
			{
				gangsterDrop.droppedId = gangsterDrop.name;
				float num3 = UnityEngine.Random.Range(0f, 100f);
				// The enemy description's evolution filter overrides the table's own filter.
				Filter filter = ((enemyEvoDropChances != null) ? enemyEvoDropChances : filterEvoChances);
				if (filter != null && filter.Length > 0)
				{
					// A second roll splits the outcome. Its first evoChance points give an
					// evolution item, and the remainder is compared to the wave's chest chance.
					// With evoChance 10, chest 20 and a roll of 25, the remainder is 15, so a
					// chest drops. Otherwise the gangster drops itself.
					if (num3 < evoChance)
					{
						gangsterDrop.droppedId = PlayerProfile.GetRolledFilterCategory(filter);
						// Only one enemy can drop per call.
						break;
					}
					num3 -= evoChance;
				}
				float waveValue = Combat.GetWaveValue<float>(chestChances, wave);
				if (num3 < waveValue)
				{
					gangsterDrop.droppedId = Combat.GetWaveValue<string>(chestSoft, wave);
				}
				break;
			}
			num -= num2;
		}
	}

	public bool CalculateGangstersDropChances(GangsterDrop[] gangsterDrops, int wave, bool bossWave)
	{
		float num = Combat.GetWaveValue<float>(charChance, wave);
		if (bossWave)
		{
			num = Combat.GetWaveValue<float>(bossChance, wave);
		}
		if (num >= 0f)
		{
			if (UnityEngine.Random.Range(0f, 100f) > num)
			{
				return false;
			}
			// Passing the gate resets the table's coefficient to 1, so DropCharChanceKoef only
			// applies when the wave chance is negative.
			charChanceKoef = 1f;
			float num2 = 0f;
			int num3 = 0;
			foreach (GangsterDrop gangsterDrop in gangsterDrops)
			{
				if (gangsterDrop == null)
				{
					continue;
				}
				// With a filter, each enemy's weight is the chance of its name's category, or 0 if
				// the name is absent.
				if (filterCharChances != null && filterCharChances.Length > 0)
				{
					gangsterDrop.charChance = 0f;
					Filter filter = filterCharChances;
					foreach (FilterCategory obj in filter.filter)
					{
						if (obj.category == gangsterDrop.name)
						{
							gangsterDrop.charChance = obj.chance;
						}
					}
					num2 += gangsterDrop.charChance;
				}
				num3++;
			}
			foreach (GangsterDrop gangsterDrop2 in gangsterDrops)
			{
				if (gangsterDrop2 == null)
				{
					continue;
				}
				// Weights 10 and 30 become 25 and 75. With no filter, or when all weights are
				// zero, each of the counted enemies gets 100/count, so 4 enemies get 25 each.
				if (filterCharChances != null && filterCharChances.Length > 0 && num2 != 0f)
				{
					gangsterDrop2.charChance *= 100f / num2;
				}
				else
				{
					gangsterDrop2.charChance = 100f / num3;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Covers waves 0 to tillWave-1, with two rolls per wave. A negative wave chance, as in the
	/// default, never passes, because the roll is never below zero.
	/// </summary>
	public Money GenerateMoneyDrop(int tillWave)
	{
		Money money = new Money();
		for (int i = 0; i < tillWave; i++)
		{
			float num = UnityEngine.Random.Range(0f, 100f);
			float waveValue = Combat.GetWaveValue<float>(charChance, i);
			if (num < waveValue)
			{
				float num2 = UnityEngine.Random.Range(0f, 100f);
				float waveValue2 = Combat.GetWaveValue<float>(chestChances, i);
				if (num2 < waveValue2)
				{
					money.Add(new Money(Combat.GetWaveValue<string>(chestSoft, i)));
				}
			}
		}
		return money;
	}

	/// <summary>
	/// Uses the same filter choice as CalculateDrop, so ids are checked against the filter that
	/// actually produced evolution drops.
	/// </summary>
	public bool IsInEvo(string id, Combat combat)
	{
		Filter filter = ((combat.enemyDesc.evoDropChances != null) ? combat.enemyDesc.evoDropChances : filterEvoChances);
		if (filter == null)
		{
			return false;
		}
		for (int i = 0; i < filter.filter.Length; i++)
		{
			if (filter.filter[i].category == id)
			{
				return true;
			}
		}
		return false;
	}
}
