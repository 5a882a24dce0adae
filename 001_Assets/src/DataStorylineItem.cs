/*
 * Storyline entry loaded from page 0 of Storyline.xls. It links a map id and a building id to a
 * localized header, a message and a voiceover id. FillFromTable runs the base fill first, then
 * copies the five columns unchanged.
 */
using System;

[Serializable]
public sealed class DataStorylineItem : Data
{
	private const string baseName = "Storyline";
	private const string basePath = "Assets/Database/Storyline/";

	/// <summary>
	/// Ids are stored as raw strings; no lookup against maps or buildings happens here.
	/// </summary>
	public string MapId;
	public string BuildingId;
	public string Header;
	public string Message;
	public string VoiceoverId;

	public static string tableName
	{
		get { return "Storyline.xls"; }
	}

	public static int tablePage
	{
		get { return 0; }
	}

	public static string path
	{
		get { return "Assets/Database/Storyline/Items"; }
	}

	public static string listPath
	{
		get { return "Assets/Database/Storyline/StorylineList.asset"; }
	}

	protected override bool FillFromTable(Table table)
	{
		base.FillFromTable(table);
		MapId = table.GetValue("MapId");
		BuildingId = table.GetValue("BuildingId");
		Header = table.GetValue("Header(locale_uid)");
		Message = table.GetValue("Message(locale_uid)");
		VoiceoverId = table.GetValue("VoiceoverId");
		return true;
	}
}
