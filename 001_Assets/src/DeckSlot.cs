/*
 * DeckSlot rows carry only a required level, read from the RequiredLevel column after the base
 * fill. DeckSlotTable is a ScriptableObject asset holding them, sourced from page 1 of Player.xls.
 */
using System;
using UnityEngine;

[Serializable]
public class DeckSlot : Data
{
	public int requiredLevel;

	protected override bool FillFromTable(Table table)
	{
		base.FillFromTable(table);
		requiredLevel = table.GetIntValue("RequiredLevel");
		return true;
	}
}

public class DeckSlotTable : ScriptableObject
{
	private const string baseName = "Player";
	private const string basePath = "Assets/Database/Player/";

	public DeckSlot[] table;

	public static string tableName
	{
		get { return "Player.xls"; }
	}

	public static int tablePage
	{
		get { return 1; }
	}

	public static string listPath
	{
		get { return "Assets/Database/Player/DeckSlotTable.asset"; }
	}
}
