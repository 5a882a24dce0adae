using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

public class ModelRulesTests
{
	static Table Sheet(string xls, int page, params string[] rows)
	{
		List<List<string>> sheet = new List<List<string>>();
		foreach (string row in rows)
			sheet.Add(new List<string>(row.Split('|')));
		Table table = new Table();
		table.LoadFromSheet(sheet, xls, page, xls);
		return table;
	}

	static GameManager Game(bool gameSpy)
	{
		string folder = Path.Combine(Path.GetTempPath(), "modelrules-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", folder);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(folder, "data"));
		EngineHost.Reset();
		TablesGroup config = new TablesGroup();
		config.tables.AddRange(new Table[] {
			Sheet("Consts.xls", 0, "UID|Value", "powerCoef|0.5", "sellCoef|", "autoResolveRanges|1 2"),
			Sheet("MultiplayerConsts.xls", 0, "UID|Value"),
			Sheet("Player.xls", 0, "UID|Xp|Energy", "L1|10|20", "L2|30|20"),
			Sheet("Gangsters.xls", 0, "UID|Type|Rarity|Health|HealthBoss|Damage|MaxLevel|SellPrice",
				"Dust|TypeEvoMaterial|0|1|1|1|1|", "Rook|TypeA|1|50|50|5|3|10s", "Ace|TypeA|2|100|300|20|3|100s"),
			Sheet("Gangsters.xls", 1, "UID|ATK_X|HP_X|ATK_DG|HP_DG", "TypeA|0.5|0.1|2|10"),
			Sheet("Gangsters.xls", 2, "UID|ATK_X|HP_X", "RarityCoef2|0.5|0.4"),
			Sheet("GangsterTrainings.xls", 0, "UID|Rarity1|Rarity2", "T1|5|10", "T2|5|20", "T3|5|40"),
			Sheet("Packs.xls", 7, "UID", "Chain"),
			Sheet("dailybonus.xls", 0, "Days|HC|SC|SP", "1|0|50|0", "2|1|0|0"),
			Sheet("dailybonus.xls", 1, "Days|HC|SC|SP", "1|0|100|0", "3|0|300|0"),
		});
		foreach (string file in GameConfigs.files)
		{
			using (FileStream stream = File.Create(Path.Combine(Application.temporaryCachePath, Zenmetor.UnityBuildSystem.BuildInfo.buildTag + "_" + file)))
				new XmlSerializer(typeof(TablesGroup)).Serialize(stream, file == GameConfigs.files[0] ? config : new TablesGroup());
		}
		GameManager game = null;
		EngineHost.Build(delegate
		{
			if (gameSpy)
				new GameObject("GameSpyObj").AddComponent<GameSpyObject>();
			game = new GameObject("GameManager").AddComponent<GameManager>();
			game.sceneManager = game.gameObject.AddComponent<SceneManager>();
			game._initialGameSave = new SaveDocumentAsset();
			game._initialGameSave.content = "{\"Root\":{\"PlayerProfile\":{\"CurrentLevel\":1,\"GangsterInventory\":{\"Items\":[]},"
				+ "\"HouseProgression\":{\"Items\":[]},\"PackProgression\":{\"Items\":[]}}}}";
		});
		Assert.Empty(EngineHost.Exceptions);
		return game;
	}

	[Fact]
	public void ConstsTakeTheTableValuesAndKeepTheirDefaultsElsewhere()
	{
		DataConsts consts = Game(false).consts;
		Assert.Equal(0.5f, consts.powerCoef);
		Assert.Equal(new Vector2(1, 2), consts.autoResolveRanges);
		Assert.Equal(10f, consts.sellCoef);
		Assert.Equal(100, consts.gangSlotMax);
	}

	[Fact]
	public void XpLevelsUpByTheTrainingTableUntilTheMaxLevel()
	{
		Game(false);
		CardGangster ace = CardGangster.CreateGangsterCard("Ace");
		Assert.Equal(10, ace.requiredXP);
		ace.AddXP(25);
		Assert.Equal(new[] { 2f, 15f }, new[] { ace.level, ace.xp });
		Assert.False(ace.HasLevelMax());
		ace.AddXP(100);
		Assert.Equal(new[] { 3f, 40f }, new[] { ace.level, ace.xp });
		Assert.True(ace.HasLevelMax());
	}

	[Fact]
	public void StatsGrowFromTheRowByRoleLevelTypeAndRarity()
	{
		Game(false);
		CardGangster ace = CardGangster.CreateGangsterCard("Ace", 3);
		Assert.Equal(180f, ace.health, 3);
		Assert.Equal(48f, ace.damage, 3);
		Assert.Equal(114, ace.power);
		Assert.Equal(120, ace.sellCost.soft);
		Assert.Equal(450f, CardGangster.CreateGangsterCard("Ace", 1, 0, 1, DataGangster.BOSS).health, 3);
	}

	[Fact]
	public void InventoryNumbersUniqueCardsAndStacksTheRest()
	{
		GameManager game = Game(false);
		Inventory<CardGangster> gang = game.profile.gangstersInventory;
		Assert.Equal("Ace", gang.AddItem(game.database["Ace"]).id);
		Assert.Equal("Ace.1", gang.AddItem(game.database["Ace"]).id);
		Inventory<PackChain> chains = game.profile.packProgression;
		Assert.Same(chains.GetItem("Chain"), chains.AddItem(game.database["Chain"]));
		Assert.Equal(new[] { 1, 1 }, new[] { chains.Count, chains.GetItem("Chain").amount });
	}

	[Fact]
	public void ProfileSaveKeepsCardsAndDeckAndShortEntriesLoadWithDefaults()
	{
		GameManager game = Game(false);
		PlayerProfile profile = game.profile;
		Assert.Equal("Rook", profile.gangsterDeck.GetLeader().id);
		profile.gangstersInventory.AddItem(game.database["Ace"]);
		CardGangster ace = profile.gangstersInventory.AddItem(game.database["Ace"]);
		ace.AddXP(25);
		ace.SetAttribute(CardGangster.ATTRIBUTE.FAV);
		profile.gangsterDeck[2] = ace;
		Assert.True(game.SaveProgress());
		Assert.True(game.Load());
		ace = profile.gangstersInventory["Ace.1"];
		Assert.Equal(new object[] { 3, 2, 15f, CardGangster.ATTRIBUTE.FAV }, new object[] { profile.gangstersInventory.Count, ace.level, ace.xp, ace.attribute });
		Assert.Same(ace, profile.gangsterDeck[2]);
		Assert.Same(profile.gangstersInventory["Rook"], profile.gangsterDeck.GetLeader());
		Assert.Equal(ace.power + profile.gangsterDeck.GetLeader().power, profile.gangsterDeck.power);

		game.Load(SaveDocument.LoadFromBinaryArray(Encoding.UTF8.GetBytes("{\"Root\":{\"PlayerProfile\":{\"CurrentLevel\":1,"
			+ "\"GangsterInventory\":{\"Items\":[[\"Ace.1\"]]},\"HouseProgression\":{\"Items\":[]},\"PackProgression\":{\"Items\":[]},"
			+ "\"GangsterDeck\":{\"Items\":[\"nobody\",\"Ace.1\"]}}}}")));
		ace = profile.gangstersInventory["Ace.1"];
		Assert.Equal(new object[] { 1, 0f, CardGangster.ATTRIBUTE.NONE }, new object[] { ace.level, ace.xp, ace.attribute });
		Assert.Same(ace, profile.gangsterDeck[1]);
		Assert.Equal("Rook", profile.gangsterDeck.GetLeader().id);
	}

	[Fact]
	public void DailyBonusIsDueOnceAServerDayAndItsStreakBreaksAfterAMissedDay()
	{
		GameManager game = Game(true);
		PlayerProfile profile = game.profile;
		DailyBonus bonus = new DailyBonus();
		string yesterday = DateTime.UtcNow.Date.AddDays(-1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
		profile.LastContLoginDate = profile.LastComulLoginDate = yesterday;
		profile.LastContLoginDays = 3;
		profile.LastComulLoginDays = 1;
		Assert.False(bonus.NeedToAwardContDailyBonus());
		GameSpyObject.Instance.GSTime.RequestTime();
		for (int i = 0; i < 3; i++)
			GameSpyObject.Instance.Update();
		GameSpyObject.Instance.GSTime.Update();

		Assert.Equal(new[] { 4, 2 }, new[] { bonus.GetContDailyBonusDay(), bonus.GetComulDailyBonusDay() });
		Assert.Equal(300, bonus.GetContDailyBonus().soft);
		Assert.Equal(1, bonus.GetComulDailyBonus().hard);
		Money before = profile.money.ToMoney();
		bonus.ApplyDailyBonus();
		Assert.Equal(new[] { before.soft + 300, before.hard + 1 }, new[] { (int)profile.money.soft, (int)profile.money.hard });
		Assert.Equal(new[] { 4, 2 }, new[] { profile.LastContLoginDays, profile.LastComulLoginDays });
		Assert.False(bonus.NeedToAwardContDailyBonus() || bonus.NeedToAwardComulDailyBonus());

		profile.LastContLoginDate = DateTime.UtcNow.Date.AddDays(-2).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
		Assert.Equal(1, bonus.GetContDailyBonusDay());
		Assert.Equal(100, bonus.GetContDailyBonus().soft);
	}
}
