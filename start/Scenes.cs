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
		EngineHost.Build(() => CombatPrefabs(config));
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

	static void ExpandedList(ExpandedListController page, ILExpandedController item, UIButton itemButton, WindowExpandedDescription window)
	{
		itemButton.scriptWithMethodToInvoke = item;
		itemButton.methodToInvoke = "OnExpand";
		page.scrollList._itemPrefab = item.gameObject;
		window.buttonClose.scriptWithMethodToInvoke = window;
		window.buttonClose.methodToInvoke = "OnClose";
		page.windowDescriptionPrefab = window.gameObject;
	}

	static GameObject Add(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	static void Under(GameObject parent, params Component[] parts)
	{
		foreach (Component part in parts)
			part.transform.parent = parent.transform;
	}

	static void Prefabs()
	{
		GameObject gameSpy = new GameObject("GameSpyObj");
		gameSpy.AddComponent<GameSpyObject>();
		EngineHost.RegisterPrefab("GameSpyObj", gameSpy);
		Prefab<SlicedButtonView>("ButtonChangeName");
		EngineHost.RegisterPrefab("android/ButtonGifting", ((SlicedButtonView)Resources.Load("Prefabs/ButtonGifting/SlicedButtonView", typeof(SlicedButtonView))).gameObject);
		Prefab<CardGangsterViewBig>("CardGangsterBigView");
		MultiPrefabsController bankRow = Blank<MultiPrefabsController>();
		bankRow.gameObject.AddComponent<PageListItemContainer>();
		Part<SlicedTensileSprite>("View", Window<PopupBankMini>().buttonTapjoy.transform);
		PopupCombatPoints combatPoints = Window<PopupCombatPoints>();
		combatPoints.textRank.gameObject.AddComponent<LocalizationComponent>().textId = "IDS_TEXTS_STATUS_BAR_LVL";
		combatPoints.textCurrentPoints.gameObject.AddComponent<LocalizationComponent>().textId = "IDS_TEXTS_COMBAT_POINTS_CURRENT";
		combatPoints.textPointsReward.gameObject.AddComponent<LocalizationComponent>().textId = "IDS_TEXTS_SOCIAL_POINTS_BONUS_PRECOMBAT";
		CurrencyStoreFrontItem currency = Prefab<CurrencyStoreFrontItem>("StoreCurrency");
		Under(currency.iap, currency.buyButton);
		Under(currency.tapjoy, currency.tapjoyButton, currency.tapjoyImageIcon);
		bankRow.prefabs = new GameObject[] { currency.gameObject };
		Window<PopupBank>().scrollList._itemPrefab = bankRow.gameObject;
		Window<PopupHire>().scrollListPacks._itemPrefab = Blank<CardPackView>().gameObject;
		HirePackContent hireContent = Window<PopupHire>().hirePackContentPrefab;
		hireContent.nCardsScrollCycles = 0;
		hireContent.animHirePackContentSpeed = 1f;
		Window<PopupHire>().textRarity.gameObject.AddComponent<Animation>();
		Animation hireAnim = hireContent.gameObject.AddComponent<Animation>();
		hireAnim.clip = hireAnim.GetClip("AnimHirePackContent");
		hireAnim.clip.AddEvent(new AnimationEvent { functionName = "StartCardsScrollAnim", time = 0.1f });
		hireContent.pvtCards.AddComponent<AnimEventCatcher>();
		hireAnim = hireContent.pvtCards.AddComponent<Animation>();
		hireAnim.clip = hireAnim.GetClip("AnimHirePackContentCards");
		hireAnim.clip.AddEvent(new AnimationEvent { functionName = "Event1", time = 0.1f });
		PopupGangsters gangsters = Window<PopupGangsters>();
		Under(gangsters.pvtAll, gangsters.buttonAddMoreSlots, gangsters.pvtFilterAll.transform);
		Under(gangsters.pvtFilterAll, gangsters.buttonFilterAll, gangsters.textFilterAll);
		Under(gangsters.tcCardNumber.gameObject, gangsters.textCardLabel, gangsters.textCardValue);
		Under(gangsters.pvtHand, gangsters.buttonClearHand, gangsters.textTotalCost);
		Under(gangsters.pvtFilter, gangsters.buttonFilter, gangsters.textFilter);
		Under(gangsters.pvtSell, gangsters.textSellPrice);
		Under(gangsters.pvtTrain, gangsters.textLevel, gangsters.textXP, gangsters.textXPRequired, gangsters.textXPGain, gangsters.barXP);
		Under(gangsters.pvtEvolve, gangsters.pvtEvolveAnim, gangsters.textEvolveResult, gangsters.imageArrow);
		Under(gangsters.pvtContent, gangsters.scrollListAll, gangsters.pvtAll.transform, gangsters.tcCardNumber, gangsters.scrollListDeck, gangsters.pvtHand.transform, gangsters.pvtCrewHeader.transform, gangsters.pvtLeaderHeader.transform, gangsters.scrollList, gangsters.pvtFilter.transform, gangsters.buttonAction, gangsters.buttonDeselect, gangsters.pvtSell.transform, gangsters.textSelectGangster, gangsters.pvtTrain.transform, gangsters.pvtCard, gangsters.pvtEvolve.transform, gangsters.pvtCardRes);
		foreach (PageScrollList list in new PageScrollList[] { gangsters.scrollList, gangsters.scrollListDeck })
			list._itemPrefab = Blank<CardGangsterView>().gameObject;
		MultiPrefabsController gangRow = (MultiPrefabsController)Resources.Load("Prefabs/GangRow/MultiPrefabsController", typeof(MultiPrefabsController));
		gangRow.gameObject.AddComponent<PageListItemContainer>();
		gangRow.prefabs = new GameObject[] { Blank<CardGangsterView>().gameObject };
		gangsters.scrollListAll._itemPrefab = gangRow.gameObject;
		foreach (SpriteText text in new SpriteText[] { gangsters.textCardValue, gangsters.textSelectGangster, gangsters.textNotification })
			text.gameObject.AddComponent<Animation>();
		PopupGangsterInfoBig gangsterInfo = Window<PopupGangsterInfoBig>();
		gangsterInfo.textClass.gameObject.AddComponent<MultiPlacer>();
		gangsterInfo.textDesc.gameObject.AddComponent<MultiPlacer>();
		gangsterInfo.barXP.bars = new SlicedProgressBar.BarParam[] { new SlicedProgressBar.BarParam() };
		gangsters.barXP.bars = new SlicedProgressBar.BarParam[] { new SlicedProgressBar.BarParam(), new SlicedProgressBar.BarParam() };
		gangsters.training.gameObject.AddComponent<AnimatedXPBar>().bar = gangsters.barXP;
		Window<PopupPostCombat>().barXP.bar.bars = new SlicedProgressBar.BarParam[] { new SlicedProgressBar.BarParam(), new SlicedProgressBar.BarParam() };
		Window<PopupPostCombat>().scrollListDrops._itemPrefab = Blank<CardGangsterView>().gameObject;
		Window<PopupPostCombat>().textDistrictReward.gameObject.AddComponent<Animation>();
		Window<PopupComplete>().imageClanIcon.gameObject.AddComponent<Animation>();
		Window<PopupMapProgression>().barProgress.bars = new SlicedProgressBar.BarParam[] { new SlicedProgressBar.BarParam() };
		Window<PopupSpecialEvoMap>().scrollList._itemPrefab = Blank<CardGangsterViewLite>().gameObject;
		SpecialMapButtonView special = Blank<MenuButtonsController>().buttonSpecialMapPrefab;
		special.transform.parent = null;
		special.textLabel.transform.parent = Part<Transform>("Time", special.transform);
		Window<PopupRankUp>().textRankReward.gameObject.AddComponent<Animation>();
		Window<PopupRankUp>().textNextRankReward.gameObject.AddComponent<Animation>();
		gangsters.buttonAction.content.AddComponent<SpriteText>();
		CardGangsterView card = Blank<CardGangsterView>();
		card.anim = card.gameObject.AddComponent<Animation>();
		card.anim.GetClip("AnimCardFullTurn").AddEvent(new AnimationEvent { functionName = "RotateAnimFinished", time = 1f });
		card.anim.GetClip("AnimCardOpen").AddEvent(new AnimationEvent { functionName = "RotateAnimFinished", time = 1f });
		card.textInfo.gameObject.AddComponent<Animation>();
		EngineHost.RegisterPrefab("UIPrefabs/CardGangsterView", card.gameObject);
		AnimEventCatcher cardShine = Blank<AnimEventCatcher>();
		cardShine.gameObject.AddComponent<Animation>().clip.AddEvent(new AnimationEvent { functionName = "Event1", time = 1f });
		EngineHost.RegisterPrefab("UIPrefabs/FX/Card/CardUnlockFxPrefab", cardShine.gameObject);
		gangsters.ahNewSlots.scrollList = gangsters.scrollListAll;
		Window<EvoCardGangsterView>().gameObject.AddComponent<Animation>();
		GameObject slotGlow = (GameObject)Resources.Load("Prefabs/SlotGlowFxPrefab", typeof(GameObject));
		slotGlow.AddComponent<Animation>();
		EngineHost.RegisterPrefab("UIPrefabs/FX/SlotUnlock/SlotGlowFxPrefab", slotGlow);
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
		PopupSimple simple = Window<PopupSimple>();
		simple.buttonLeft.button.gameObject.name = "buttonLeft";
		simple.buttonRight.button.gameObject.name = "buttonRight";
		simple.buttonClose.button.gameObject.name = "buttonClose";

		BuildingController building = Blank<BuildingController>();
		building.gameObject.AddComponent<BuildingHouse>();
		building.geometry.AddComponent<BoxCollider>();
		building.textEnergy.gameObject.AddComponent<MultiPlacer>().positions = new Vector3[1];
		building.imageBack.gameObject.AddComponent<Animation>();
		building.imageIcon.gameObject.AddComponent<Animation>();
		Window<PopupPartnersList>().scrollListPartners._itemPrefab = Blank<CardGangsterView>().gameObject;
		Window<PopupPrecombat>().scrollListDeck._itemPrefab = Blank<CardGangsterView>().gameObject;
		PopupFriends friends = Window<PopupFriends>();
		friends.scrollList._itemPrefab = Blank<CardGangsterView>().gameObject;
		ILMessage message = Blank<ILMessage>();
		ExpandedList(friends.pageMessages, message, message.button, Blank<WindowMessageDescription>());
		ILLBRecord record = Blank<ILLBRecord>();
		ExpandedList(friends.pageLeaderboards, record, record.button, Blank<WindowScoreDescription>());

		GameObject tutorial = new GameObject("Tutorial");
		tutorial.AddComponent<Tutorial>();
		tutorial.AddComponent<BTGTutorialFunctions>();
		TutorialGUI gui = tutorial.AddComponent<TutorialGUI>();
		gui.screenPrefab = Blank<TutorialScreen>();
		gui.screenPrefab.gameObject.AddComponent<Animation>();
		gui.screenPrefab.nextButton.gameObject.AddComponent<SlicedButtonView>();
		gui.tipPrefab = Blank<TutorialTip>();
		gui.progressItemPrefab = Blank<TutorialProgressItem>();
		gui.progressBarPrefab = (GameObject)Resources.Load("Prefabs/TutorialProgressBar", typeof(GameObject));
		gui.block = Part<TutorialBlockInput>("Block", tutorial.transform);
		gui.fade = Part<TutorialBlockInput>("Fade", tutorial.transform);
		gui.block.gameObject.AddComponent<UIButton>();
		gui.fade.gameObject.AddComponent<UIButton>();
		gui.selectionAnimation = (AnimationClip)Resources.Load("Animations/TutorialBlinking", typeof(AnimationClip));
		EngineHost.RegisterPrefab("Tutorial", tutorial);
		foreach (string icon in new string[] { "Clans/WinChecker", "Tutorial/2dmapIconMoreSCLocked", "Tutorial/TutorialFight1", "Tutorial/TutorialFight3" })
			EngineHost.RegisterAsset("Icons/" + icon, new Texture2D(64, 64, TextureFormat.RGBA32, false));
		foreach (string popup in new string[] { "PopupGangsters", "PopupHire", "PopupMore", "PopupFriends", "PopupLeaderboards" })
			foreach (TabButtonView tab in ((GameObject)Resources.Load("UIPrefabs/" + popup, typeof(GameObject))).GetComponentsInChildren<TabButtonView>())
				tab.notificator.imageBack.width = Notificator.IMAGE_VALUE_BACK_MIN_WIDTH;
		PopupMore more = Window<PopupMore>();
		more.helpPrefab.AddComponent<SlicedSprite>();
		Part<SpriteText>("text", more.helpPrefab.transform);
		more.buttonInfoLeft.name = "buttonInfo1";
		more.buttonInfoRight.name = "buttonInfo2";
		more.buttonInfoLeft.gameObject.AddComponent<BoxCollider>();
		more.buttonInfoRight.gameObject.AddComponent<BoxCollider>();
		foreach (Settings settings in new Settings[] { more.settings, Window<PopupSettings>().settings })
		{
			foreach (SlicedProgressBar bar in new SlicedProgressBar[] { settings.barSFX, settings.barMusic })
			{
				bar.bars = new SlicedProgressBar.BarParam[] { new SlicedProgressBar.BarParam() };
				bar.width = 60f;
			}
			settings.buttonSFX.width = settings.buttonMusic.width = 60f;
		}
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
		Camera camera = uiCamera.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = Utils.GetUICameraHeight() / 2f;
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
		new GameObject("MapController").AddComponent<MapController>().buildingPrefab = Blank<BuildingController>().GetComponent<BuildingHouse>();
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
		if (map == "MapGlobal")
			GlobalMap(config, root);
	}

	static void GlobalMap(TablesGroup config, GameObject root)
	{
		Add("LimiterTopLeft", root.transform).transform.position = new Vector3(-20f, 20f, 10f);
		Add("LimiterBottomRight", root.transform).transform.position = new Vector3(20f, -20f, 10f);
		GlobalMapController controller = root.AddComponent<GlobalMapController>();
		controller.cam = Add("GlobalMapCamera", root.transform).AddComponent<Camera>();
		controller.cam.orthographic = true;
		controller.cam.tag = "MainCamera";
		controller.districtStatusPrefab = Blank<DistrictStatus>();
		controller.districtStatusPrefab.content.gameObject.AddComponent<Animation>();
		GameObject fog = Add("FOW", root.transform);
		fog.AddComponent<MeshRenderer>();
		controller.fow = fog.AddComponent<FOW>();
		controller.fow.logMaskSize = new Vector2(64f, 32f);
		controller.fow.texSpot = new Texture2D(8, 8, TextureFormat.ARGB32, false);
		controller.fow.image = fog.AddComponent<RGSpriteBase>();
		controller.fow.image.width = 1024f;
		controller.fow.image.height = 512f;
		Transform meshes = Add("GlobalMap", root.transform).transform;
		for (int page = 0; page < 2; page++)
		{
			Table maps = config.FindTable("Maps.xls", page);
			maps.FindRow(0);
			while (maps.NextRow())
			{
				if (maps.GetValue("MeshInGlobalMap").Length == 0)
					continue;
				GameObject district = Add(maps.GetValue("MeshInGlobalMap"), meshes);
				district.transform.localPosition = new Vector3(meshes.childCount * 3f, 0f, 10f);
				district.AddComponent<MeshRenderer>();
				district.AddComponent<BoxCollider>();
			}
		}
	}

	static void CombatPrefabs(TablesGroup config)
	{
		GameObject body = (GameObject)Resources.Load("Prefabs/Body", typeof(GameObject));
		body.AddComponent<Animation>();
		Part<Transform>("Mesh", body.transform).gameObject.AddComponent<SkinnedMeshRenderer>();
		foreach (string bone in new string[] { "Hips", "GunPose", "GunPose02" })
			Part<Transform>(bone, body.transform);
		GameObject gun = (GameObject)Resources.Load("Prefabs/Gun", typeof(GameObject));
		gun.AddComponent<MeshRenderer>();
		Part<Transform>("Mesh", gun.transform).gameObject.AddComponent<MeshRenderer>();
		Part<Transform>("FlareDummy", gun.transform);
		for (int page = 0; page < 5; page++)
			Register(config.FindTable("Clothes.xls", page), "Asset", body);
		Register(config.FindTable("weapons.xls", 0), "asset", gun);

		CombatGUI gui = Blank<CombatGUI>();
		GangsterGUI gangsterGui = Blank<GangsterGUI>();
		gangsterGui.gui3DPrefab = Blank<Gangster3DGUI>().gameObject;
		foreach (Gangster3DGUI gui3D in new Gangster3DGUI[] { Blank<Gangster3DGUI>(), gangsterGui.gui3D })
		{
			gui3D.flyoff.gameObject.AddComponent<SpriteText>();
			gui3D.flyoff.gameObject.AddComponent<Animation>();
		}
		gangsterGui.imageSelection.gameObject.AddComponent<Animation>();
		gangsterGui.imageSelection.gameObject.AddComponent<MeshRenderer>();
		gangsterGui.imageCounter.gameObject.AddComponent<Animation>();
		gangsterGui.healthBar.bars = new SlicedProgressBar.BarParam[] { new SlicedProgressBar.BarParam(), new SlicedProgressBar.BarParam() };
		gui.gangsterGUIPrefabs = new GameObject[] { gangsterGui.gameObject, gangsterGui.gameObject };
		for (int side = 0; side < 2; side++)
		{
			gui.bar.pvtGangstersButtons[side] = Part<Transform>("Buttons" + side, gui.bar.transform);
			for (int i = 1; i <= CombatSpawner.gangstersNumber; i++)
				Part<Transform>("Button" + i, gui.bar.pvtGangstersButtons[side]);
		}
		foreach (CombatButtonView button in new CombatButtonView[] { gui.bar.buttonAttack, gui.bar.buttonCover, gui.bar.buttonSupport, gui.bar.buttonInfo, gui.bar.buttonAbility })
			button.content.AddComponent<SpriteText>();
		Under(gui.bar.pvtCardActions, gui.bar.buttonAttack, gui.bar.buttonCover, gui.bar.buttonSupport, gui.bar.buttonInfo, gui.bar.buttonAbility, gui.bar.imageButtonAbilitySelection, gui.bar.buttonClose);
		gui.buttonBlock.gameObject.AddComponent<UIButton>();
		gui.popupBankMiniPrefab.transform.parent = null;
		gui.popupBankMiniPrefab = Window<PopupBankMini>();
		gui.bar.textTitle.gameObject.AddComponent<Animation>();
		gui.bar.textCounters = new SpriteText[4];
		gui.bar.imageAbilityIcons = new SlicedSprite[4];
		for (int i = 0; i < 4; i++)
		{
			gui.bar.textCounters[i] = Part<SpriteText>("TextCounter" + i, gui.bar.transform);
			gui.bar.imageAbilityIcons[i] = Part<SlicedSprite>("ImageAbility" + i, gui.bar.transform);
		}
		gui.bar.pvtAbilities = new GameObject[] { Part<Transform>("Abilities0", gui.bar.transform).gameObject, Part<Transform>("Abilities1", gui.bar.transform).gameObject };
		gui.bar.textCardsDrop.gameObject.AddComponent<Animation>();
		Part<Transform>("GangstersText", Part<Transform>("Loot", Part<Transform>("TopPanel", gui.transform)));
		gui.bar.buttonNextTurn.gameObject.AddComponent<MultiPlacer>().positions = new Vector3[1];

		GameObject spawnerPrefab = new GameObject("CombatSpawner");
		CombatSpawner spawner = spawnerPrefab.AddComponent<CombatSpawner>();
		RaysStore rays = Add("RaysStore", spawnerPrefab.transform).AddComponent<RaysStore>();
		rays.rayPrefab = rays.critRayPrefab = rays.burstRayPrefab = rays.laserPrefab = Blank<GangsterRay>();
		Part<Transform>("Mesh", Part<Transform>("Line", rays.rayPrefab.transform)).gameObject.AddComponent<MeshRenderer>();
		EngineHost.RegisterPrefab("CombatSpawner", spawnerPrefab);
		Clean<FunctionAction>();
		Clean<ActiveAction>();
		GangsterVisual visual = Blank<GangsterVisual>();
		visual.gameObject.AddComponent<GangsterMover>();
		spawner.gangsterVisualPrefabs = new GangsterVisual[] { visual, visual };
		spawner.gangsterPrefab = Clean<Gangster>().gameObject;
		spawner.gangsterPrefab.AddComponent<GangsterAICombat>();
		spawner.weaponPrefab = Clean<Weapon>().gameObject;
		spawner.supportCurvePrefab = Blank<RGSupportCurve>();
		spawner.supportCirclePrefab = Blank<Transform>().gameObject;
		spawner.modelPrefab = Blank<CharacterModelController>();
		spawner.modelPrefab.gameObject.AddComponent<SkinnedMeshRenderer>();
		spawner.weaponVisualPrefab = Blank<WeaponVisual>();
		GameObject shotFx = (GameObject)Resources.Load("Prefabs/ShotFx", typeof(GameObject));
		shotFx.AddComponent<ParticleSystem>();
		spawner.weaponVisualPrefab.weaponShotFxPrefabs = new GameObject[] { shotFx, shotFx };
	}

	static T Clean<T>() where T : Component
	{
		T prefab = new GameObject(typeof(T).Name).AddComponent<T>();
		EngineHost.RegisterPrefab("Prefabs/Clean/" + typeof(T).Name, prefab.gameObject);
		return prefab;
	}

	static void Register(Table table, string column, GameObject prefab)
	{
		if (table == null)
			return;
		table.FindRow(0);
		while (table.NextRow())
			EngineHost.RegisterPrefab(table.GetValue(column), prefab);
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
		ActionsManager actions = new GameObject("ActionsManager").AddComponent<ActionsManager>();
		actions.gameObject.AddComponent<ActionsFunctions>();
		actions.passiveActionPrefab = (FunctionAction)Resources.Load("Prefabs/Clean/FunctionAction", typeof(FunctionAction));
		actions.activeActionPrefab = (ActiveAction)Resources.Load("Prefabs/Clean/ActiveAction", typeof(ActiveAction));
		Object.Instantiate(Resources.Load("CombatSpawner")).name = "CombatSpawner";
		foreach (string side in new string[] { "OurGangsters", "EnemyGangsters" })
		{
			GameObject spawns = Add(side, null);
			for (int i = 0; i < CombatSpawner.gangstersNumber; i++)
			{
				GangsterSpawn spawn = Add("Spawn" + i, spawns.transform).AddComponent<GangsterSpawn>();
				spawn.transform.position = new Vector3(i * 2f, 0f, side == "OurGangsters" ? -5f : 5f);
				spawn.bornPoints = new Spawn[] { Add("Born", spawn.transform).AddComponent<Spawn>() };
				spawn.wavePoints = new Spawn[] { Add("Wave0", spawn.transform).AddComponent<Spawn>(), Add("Wave1", spawn.transform).AddComponent<Spawn>() };
			}
		}
		Add("Geometry", Add("FXs", Add("Decorations", null).transform).transform.parent);
		Add("ShadowCastCamera", Add("CombatCommon", null).transform).AddComponent<Camera>().gameObject.AddComponent<ShadowController>();
		GameObject camera = new GameObject("CombatCamera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<Animation>();
		camera.AddComponent<CombatCamera>();
	}
}
