/*
 * Holds movie substitution rows, each with a target, an implant and a hide flag read from the
 * Target, Implant and Hide columns. DataMovieTable keeps these rows in an array and reports where
 * Movies.xls and its assets live.
 */
using System;

[Serializable]
public class DataMovieSubstitution : IFillableFromTable
{
	public bool hide;
	public string target;
	public string implant;

	bool IFillableFromTable.FillFromTable(Table table)
	{
		target = table.GetValue("Target");
		implant = table.GetValue("Implant");
		hide = table.GetBoolValue("Hide");
		return true;
	}
}

public class DataMovieTable : Data
{
	private const string baseName = "Movies";
	private const string basePath = "Database/Movies/";

	public DataMovieSubstitution[] table;

	public static string tableName
	{
		get { return "Movies.xls"; }
	}

	public static string path
	{
		get { return "Database/Movies/Items"; }
	}

	public static string listPath
	{
		get { return "Database/Movies/MoviesList"; }
	}
}
