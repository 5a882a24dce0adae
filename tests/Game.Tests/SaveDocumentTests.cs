using System;
using System.IO;
using System.Text;
using Xunit;

public class SaveDocumentTests
{
	[Fact]
	public void SavedDocumentLoadsBackAndMissingKeysReadAsEmpty()
	{
		string path = Path.Combine(Path.GetTempPath(), "savedocument-" + Guid.NewGuid().ToString("N"));
		SaveDocument document = new SaveDocument();
		document.Version = 3;
		SaveArray items = new SaveArray();
		items.Add("Ace.1");
		items.Add(new SaveNumber(2.75));
		SaveObject deck = new SaveObject();
		deck["Items"] = items;
		document.Root["Level"] = 7;
		document.Root["Name"] = "Tony";
		document.Root["Paid"] = true;
		document.Root["Deck"] = deck;
		Assert.True(document.Save(path));

		document = SaveDocument.Load(path);
		SaveObject root = document.Root;
		Assert.Equal(3, document.Version);
		Assert.Equal(7, (int)root["Level"]);
		Assert.Equal("Tony", (string)root["Name"]);
		Assert.True((bool)root["Paid"]);
		items = (SaveArray)((SaveObject)root["Deck"])["Items"];
		Assert.Equal("Ace.1", (string)items[0]);
		Assert.Equal(2, (int)items[1]);
		Assert.Equal(2.75f, (float)items[1]);
		Assert.Equal(0, (int)root["None"]);
		Assert.Null((string)root["None"]);
		Assert.False((bool)root["None"]);
	}

	[Fact]
	public void AbsentOrUnreadableSavesLoadAsNull()
	{
		Assert.Null(SaveDocument.Load(Path.Combine(Path.GetTempPath(), "savedocument-" + Guid.NewGuid().ToString("N"))));
		Assert.Null(SaveDocument.LoadFromBinaryArray(new byte[] { 0x1F, 0x8B, 0x08, 0xFF }));
		Assert.Null(SaveDocument.LoadFromBinaryArray(Encoding.UTF8.GetBytes("{\"Version\":1}")));
	}
}
