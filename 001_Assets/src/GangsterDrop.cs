/*
 * Drop entry filled from a table row: UID sets the name and DropCharChance sets the character
 * chance.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GangsterDrop : IFillableFromTable
{
	public string name = string.Empty;
	public float charChance = 1.0f;
	public string droppedId = string.Empty;

	bool IFillableFromTable.FillFromTable(Table table)
	{
		name = table.GetValue("UID");
		charChance = table.GetFloatValue("DropCharChance");

		return true;
	}
}
