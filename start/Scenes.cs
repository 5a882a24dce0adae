using System.IO;
using UnityEngine;
using Zenmetor.UnityBuildSystem;

// What the installed app, Unity's scene files and prefab assets would hold: the shipped config bundles in the cache
// folder, the scene builders, the prefabs whose inspector fields the code reads, and the boot scene.
public static class Scenes
{
	public static void Boot()
	{
		foreach (string file in GameConfigs.files)
		{
			TextAsset bundle = Resources.Load("Configs/" + Path.GetFileNameWithoutExtension(file)) as TextAsset;
			Directory.CreateDirectory(Application.temporaryCachePath);
			File.WriteAllText(Path.Combine(Application.temporaryCachePath, BuildInfo.buildTag + "_" + file), bundle.text);
		}
		TablesGroup config = TablesGroup.Load(GameConfigs.files);
		EngineHost.RegisterScene("BootScene", BootScene);
		EngineHost.RegisterScene("MapScene", MapScene);
		for (int page = 0; page < 2; page++)
		{
			Table maps = config.FindTable("Maps.xls", page);
			maps.FindRow(0);
			while (maps.NextRow())
			{
				string map = maps.GetValue("UID");
				EngineHost.RegisterScene(maps.GetValue("Scene"), () => MapDistrict(config, map));
				EngineHost.RegisterScene(maps.GetValue("BattleLocation"), CombatLocation);
			}
		}
		EngineHost.Build(Prefabs);
		EngineHost.Build(BootScene);
	}

	static T Blank<T>() where T : Component
	{
		return (T)Resources.Load("Prefabs/" + typeof(T).Name, typeof(T));
	}

	static T Prefab<T>(string name) where T : Component
	{
		T prefab = (T)Resources.Load("Prefabs/" + name + "/" + typeof(T).Name, typeof(T));
		prefab.gameObject.name = name;
		EngineHost.RegisterPrefab("UIPrefabs/" + name, prefab.gameObject);
		return prefab;
	}

	static T Part<T>(string name, Transform parent) where T : Component
	{
		T part = (T)Resources.Load("Prefabs/" + parent.name + "/" + name + "/" + typeof(T).Name, typeof(T));
		part.gameObject.name = name;
		part.transform.parent = parent;
		return part;
	}

	static T Window<T>() where T : Component
	{
		return (T)Resources.Load("UIPrefabs/" + typeof(T).Name, typeof(T));
	}

	static GameObject Add(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	static void Prefabs()
	{
		GameObject gameSpy = new GameObject("GameSpyObj");
		gameSpy.AddComponent<GameSpyObject>();
		EngineHost.RegisterPrefab("GameSpyObj", gameSpy);
		Prefab<SlicedButtonView>("ButtonChangeName");
		Prefab<CardGangsterViewBig>("CardGangsterBigView");
		MultiPrefabsController bankRow = Blank<MultiPrefabsController>();
		bankRow.prefabs = new GameObject[] { Prefab<CurrencyStoreFrontItem>("StoreCurrency").gameObject };
		Window<PopupBank>().scrollList._itemPrefab = bankRow.gameObject;
		PopupGangsters gangsters = Window<PopupGangsters>();
		foreach (PageScrollList list in new PageScrollList[] { gangsters.scrollListAll, gangsters.scrollList, gangsters.scrollListDeck })
			list._itemPrefab = Blank<CardGangsterView>().gameObject;
		PopupDailyBonus dailyBonus = Window<PopupDailyBonus>();
		foreach (SpriteText text in new SpriteText[] { dailyBonus.textReward1, dailyBonus.textReward2, dailyBonus.textReward3 })
			text.gameObject.AddComponent<Animation>();
		Prefab<PopupGangsterInfo>("popupGangsterInfo");
		Window<PopupToken>().gameSpyObjectPrefab = gameSpy;
		Window<PopupCreateName>().gameSpyObjectPrefab = gameSpy;
		PopupConnection connection = Window<PopupConnection>();
		connection.gameSpyObjectPrefab = gameSpy;
		connection.textLoading.gameObject.AddComponent<Animation>();
		LoadingScreenInfo screen = new LoadingScreenInfo();
		screen.name = "LoadingScreen01";
		screen.width = 1024f;
		screen.height = 768f;
		connection.loadingScreens = new LoadingScreenInfo[] { screen };

		GameObject tutorial = new GameObject("Tutorial");
		tutorial.AddComponent<Tutorial>();
		tutorial.AddComponent<BTGTutorialFunctions>();
		TutorialGUI gui = tutorial.AddComponent<TutorialGUI>();
		gui.screenPrefab = Blank<TutorialScreen>();
		gui.tipPrefab = Blank<TutorialTip>();
		gui.progressItemPrefab = Blank<TutorialProgressItem>();
		gui.progressBarPrefab = (GameObject)Resources.Load("Prefabs/TutorialProgressBar", typeof(GameObject));
		gui.block = Part<TutorialBlockInput>("Block", tutorial.transform);
		gui.fade = Part<TutorialBlockInput>("Fade", tutorial.transform);
		gui.block.gameObject.AddComponent<UIButton>();
		gui.fade.gameObject.AddComponent<UIButton>();
		gui.selectionAnimation = (AnimationClip)Resources.Load("Animations/TutorialBlinking", typeof(AnimationClip));
		EngineHost.RegisterPrefab("Tutorial", tutorial);
	}

	static void BootScene()
	{
		GameObject root = new GameObject("GameManager");
		GameManager manager = root.AddComponent<GameManager>();
		manager.sceneManager = root.AddComponent<SceneManager>();
		manager._initialGameSave = new SaveDocumentAsset();
		manager._initialGameSave.content = ((TextAsset)Resources.Load("InitialGameSave")).text;
		manager.IntroBlackScreen = (GameObject)Resources.Load("Prefabs/IntroBlackScreen", typeof(GameObject));
		GameObject uiCamera = Add("UICamera", root.transform);
		uiCamera.tag = "UICamera";
		uiCamera.AddComponent<Camera>();
		uiCamera.AddComponent<UIManager>();
		uiCamera.AddComponent<WindowManager>();
		Add("GameSpyObj", root.transform).AddComponent<GameSpyObject>();
	}

	static void MapScene()
	{
		MenuManager menu = new GameObject("MenuManager").AddComponent<MenuManager>();
		menu.menuButtonsPrefab = Blank<MenuButtonsController>();
		menu.statusBarPrefab = Blank<StatusBar>();
		new GameObject("MapCamera").AddComponent<Camera>();
	}

	static void MapDistrict(TablesGroup config, string map)
	{
		GameObject root = new GameObject("Map");
		Add("PvtCamera", root.transform).AddComponent<Camera>();
		Table buildings = config.FindTable("Districts.xls", 0);
		buildings.FindRow(0);
		while (buildings.NextRow())
		{
			if (buildings.GetValue("Map") == map)
				Add(buildings.GetValue("Geometry"), root.transform);
		}
		MapController controller = Add("MapController", root.transform).AddComponent<MapController>();
		controller.buildingPrefab = Blank<BuildingHouse>();
	}

	static void CombatLocation()
	{
		GameObject root = new GameObject("CombatRules");
		root.AddComponent<AudioSource>();
		CombatRules rules = root.AddComponent<CombatRules>();
		root.AddComponent<PlayerAIBase>();
		rules.combatPrefab = Blank<Combat>();
		rules.combatGUIPrefab = Blank<CombatGUI>();
		new GameObject("CombatPost").AddComponent<CombatPost>();
		new GameObject("CombatFinder").AddComponent<CombatFinder>();
		new GameObject("Selector").AddComponent<Selector>();
		new GameObject("ActionsManager").AddComponent<ActionsManager>();
		GameObject spawner = new GameObject("CombatSpawner");
		spawner.AddComponent<CombatSpawner>();
		Add("RaysStore", spawner.transform).AddComponent<RaysStore>();
		Add("OurGangsters", null);
		Add("EnemyGangsters", null);
		Add("FXs", Add("Decorations", null).transform);
	}
}
