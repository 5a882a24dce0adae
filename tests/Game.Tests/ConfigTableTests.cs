using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ConfigTableTests
{
	static Table Sheet()
	{
		Table table = new Table();
		table.LoadFromSheet(new List<List<string>> {
			new List<string> { "id", "level", "", "coef", "pos", "tags" },
			new List<string> { "boss", "3", "note", "1,5", "2 4", "a b" },
			new List<string> { " ", "9", "", "", "", "" },
			new List<string> { "grunt", "", "", "", "", "" },
		}, "gangsters.xls", 1, "Gangsters");
		return table;
	}

	[Fact]
	public void SheetDropsBlankRowsAndUnnamedColumnsAndReadsTypedCells()
	{
		Table table = Sheet();
		Assert.Equal(3, table.rows.Count);
		Assert.Equal(new[] { "id", "level", "coef", "pos", "tags" }, table.rows[0].cells);
		Assert.NotNull(table.FindRow("boss"));
		Assert.Equal(3, table.GetIntValue("level"));
		Assert.Equal(1.5f, table.GetFloatValue("coef"));
		Assert.Equal(new Vector2(2, 4), table.GetVector2Value("pos"));
		Assert.Equal(new[] { "a", "b" }, (string[])table.GetValueOfType("tags", typeof(string[])));
		Assert.Equal(3, (int)table.GetValueOfType("level", typeof(int)));
		Assert.Null(table.FindRow("nobody"));
		table.FindRow("grunt");
		Assert.Equal(0, table.GetIntValue("level"));
		Assert.Equal("0", table.GetNotEmptyValue("level"));
		Assert.Equal(new float[1], table.GetNotEmptyArrayValue("coef"));
		Assert.Equal(string.Empty, table.GetValue("missing"));
	}

	[Fact]
	public void NextRowWalksEveryDataRow()
	{
		Table table = Sheet();
		List<string> ids = new List<string>();
		table.FindRow(0);
		while (table.NextRow())
			ids.Add(table.GetValue("id"));
		Assert.Equal(new[] { "boss", "grunt" }, ids);
	}

	[Fact]
	public void ScriptBecomesAOneRowTable()
	{
		Table table = new Table();
		table.LoadFromScript("damage=5,target=enemy,junk");
		table.FindRow(1);
		Assert.Equal(5, table.GetIntValue("damage"));
		Assert.Equal("enemy", table.GetValue("target"));
	}

	[Fact]
	public void BundlesLoadFromTheCacheAndMerge()
	{
		string[] names = { "TestBundleA.xml", "TestBundleB.xml" };
		for (int i = 0; i < names.Length; i++)
		{
			string path = Path.Combine(Application.temporaryCachePath, Zenmetor.UnityBuildSystem.BuildInfo.buildTag + "_" + names[i]);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, "<TablesGroup><usersdates><string>u=2013-0" + (i + 1) + "-01</string></usersdates><tables><Table page=\"" + i
				+ "\" pageName=\"P" + i + "\" xls=\"Book.xls\"><rows><TableRow><cells><string>id</string><string>v</string></cells></TableRow>"
				+ "<TableRow><cells><string>r" + i + "</string><string>" + (10 + i) + "</string></cells></TableRow></rows></Table></tables></TablesGroup>");
		}
		TablesGroup group = TablesGroup.Load(names);
		Assert.Equal(2, group.GetTablesNumber("book.xls"));
		Assert.Equal(11, group.FindTable("Book.xls", "P1").FindRow("r1").GetIntValue("v"));
		Assert.Null(group.FindTable("Book.xls", 2));
		Assert.Equal("u=2013-02-01", group.versions[names[1]]);
	}
}
