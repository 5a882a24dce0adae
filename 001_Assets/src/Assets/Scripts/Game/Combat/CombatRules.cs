/*
 * Sets up and runs one combat scene. On Awake it makes sure the profile holds a pending
 * CombatResult, instantiates the GUI and Combat prefabs, finds the scene's post, finder, selector,
 * actions manager and spawner, wires each to its collaborators, then fills combat settings from
 * the config tables. Start logs the fight and builds the first wave, and Update waits for spawning
 * and scene loading to end before starting the fight. OnCombatFinished settles rewards through
 * HandleResult, tears down the scene objects and picks the next game state. The profile's
 * combatResult links the screen that launches a fight to this scene.
 */
using UnityEngine;

public class CombatRules : MonoBehaviour
{
	public enum CombatMode
	{
		PVE,
		PVP
	}

	public Combat combatPrefab;

	public CombatGUI combatGUIPrefab;

	public Combat combat;

	public CombatSerializer serializer;

	public CombatSpawner spawner;

	public CombatPost post;

	public CombatFinder finder;

	public ActionsManager actionsManager;

	public Selector selector;

	public CombatResult result;

	public PlayerAIBase enemyAI;

	/// <summary>
	/// Combat name used when Awake finds no pending result in the profile.
	/// </summary>
	public string defaultCombat = "Combat0002";

	/// <summary>
	/// Stores a new pending result for the next combat scene's Awake to read. The house is null, so
	/// HandleStart charges no energy and the finish returns to MapGlobal.
	/// </summary>
	public static void InitFutureCombat(string combatName, CombatDeckDescription enemyDeck, CombatMode mode, CoopPartner partner)
	{
		GameManager.instance.profile.combatResult = new CombatResult(mode, combatName, null, partner);
	}

	/// <summary>
	/// Always uses the house's first combat entry (index 0), so the house data must list at least
	/// one combat.
	/// </summary>
	public static void InitFutureCombat(CardHouse house, CombatMode mode, CoopPartner partner)
	{
		int index = 0;
		GameManager.instance.profile.combatResult = new CombatResult(mode, house.data.combats[index].id, house, partner);
	}

	/// <summary>
	/// Picks the battle scene name in order: a start map whose name contains "Combat", then the
	/// current map's battleLocation, then a fixed fallback.
	/// </summary>
	public static string LocationName
	{
		get
		{
			if (GameManager.startMapName.Contains("Combat"))
			{
				return GameManager.startMapName;
			}
			if (GameManager.instance.GetCurrentMap() != null)
			{
				return GameManager.instance.GetCurrentMap().data.battleLocation;
			}
			return "CombatDocksTopDown";
		}
	}

	private void Awake()
	{
		// Lets the scene run without a launcher by falling back to a PVE fight of defaultCombat.
		if (GameManager.instance.profile.combatResult == null)
		{
			InitFutureCombat(defaultCombat, null, CombatMode.PVE, null);
		}
		result = GameManager.instance.profile.combatResult;
		// The GUI is created first because the selector, actions manager, combat and spawner all
		// receive it in their OnAwake calls.
		CombatGUI combatGUI = (CombatGUI)UnityEngine.Object.Instantiate(combatGUIPrefab);
		combatGUI.transform.parent = base.transform;
		post = (CombatPost)UnityEngine.Object.FindObjectOfType(typeof(CombatPost));
		finder = (CombatFinder)UnityEngine.Object.FindObjectOfType(typeof(CombatFinder));
		selector = (Selector)UnityEngine.Object.FindObjectOfType(typeof(Selector));
		selector.OnAwake(combatGUI, this);
		actionsManager = (ActionsManager)UnityEngine.Object.FindObjectOfType(typeof(ActionsManager));
		// The post found above must exist before this call, and finder and selector must exist
		// before enemyAI.OnAwake further down.
		actionsManager.OnAwake(combatGUI, post);
		combat = (Combat)UnityEngine.Object.Instantiate(combatPrefab);
		combat.transform.parent = base.transform;
		combat.OnAwake(combatGUI, this);
		serializer = new CombatSerializer();
		serializer.OnAwake(this);
		serializer.SetCombatName(result);
		serializer.SetHouse(result);
		spawner = (CombatSpawner)UnityEngine.Object.FindObjectOfType(typeof(CombatSpawner));
		spawner.OnAwake(combatGUI);
		enemyAI = GetComponent<PlayerAIBase>();
		enemyAI.OnAwake(finder, selector, actionsManager, CombatSpawner.enemySide);
		// Decoration effects stay active only on devices QualityManager rates as high.
		UnityEngine.GameObject.Find("Decorations/FXs").SetActiveRecursively(QualityManager.IsDeviceHigh());
		// A combat name containing "Special" reads from sheet 1 of combats.xls and any other name
		// from sheet 0, so "Combat0002" uses sheet 0. The row is keyed by result.Name.
		GameManager.instance.config.FillObject(combat, "combats.xls", (!result.Name.Contains("Special")) ? 0 : 1, result.Name);
		GameManager.instance.config.FillObject(combat.auto, "bot.xls", 1);
		Tutorial.FinishFunctionIfExist("WaitAwakeCombat");
	}

	private void Start()
	{
		PlayMusic();
		// Sets the PVP session's last result to UNDEFINED until HandleResult writes WIN or LOSS
		// for this fight.
		if (result.Mode == CombatMode.PVP)
		{
			PVPBattleSession.Instance.lastGameResult = PVPBattleSession.LastResult.UNDEFINED;
		}
		GameAnalytics.FightStart(result, combat);
		CommonLogger.CombatStart(result, combat, GameManager.instance.profile);
		CreateWave();
		StartCoroutine(spawner.UnloadUnusedAssets());
		// Logs the house id, or an empty string when the fight has no house.
		PowersLogger.CombatDecks(combat.deckCreator, combat.name, (result.House != null) ? result.House.id : string.Empty);
	}

	private void PlayMusic()
	{
		if (GameManager.instance.GetCurrentMap() != null)
		{
			AudioSource component = GetComponent<AudioSource>();
			string battleMusic = GameManager.instance.GetCurrentMap().data.battleMusic;
			SoundUtils.SetClip(component, battleMusic);
		}
	}

	/// <summary>
	/// Builds the current wave. In PVE the enemy description is regenerated for every wave. Our
	/// side's dead places are cleared only on wave 0, the enemy side's on every wave.
	/// </summary>
	public void CreateWave()
	{
		if (result.Mode == CombatMode.PVE)
		{
			combat.enemyDesc = combat.deckCreator.CreateEnemyCombatDesc(combat.wave);
		}
		if (combat.wave == 0)
		{
			combat.RemoveDeadPlaces(CombatSpawner.ourSide);
		}
		serializer.LoadDeck(result);
		combat.RemoveDeadPlaces(CombatSpawner.enemySide);
		finder.SetPositionIndexesByWave(combat.wave, combat.IsLastWave());
		serializer.SetCameraPosition();
		// Passes enemySide when the finder counts any of our gangsters for "OnLooksAll", otherwise
		// -1.
		StartCoroutine(spawner.SpawnCombatSceneAndCalculateDrop(combat, result, (finder.FindNumber(CombatSpawner.ourSide, "OnLooksAll") != 0) ? CombatSpawner.enemySide : (-1)));
	}

	/// <summary>
	/// Clears our side's dead places and respawns our side through the same spawner coroutine that
	/// builds waves.
	/// </summary>
	public void CreateRevive()
	{
		combat.RemoveDeadPlaces(CombatSpawner.ourSide);
		StartCoroutine(spawner.SpawnCombatSceneAndCalculateDrop(combat, result, CombatSpawner.ourSide));
	}

	private void Update()
	{
		// Starts the fight only once spawning has finished and no scene load or fade-in is
		// running.
		if (!combat.gameObject.active && !GameManager.instance.sceneManager.AreScenesLoadingOrFadeIn() && !spawner.spawning)
		{
			combat.OnStart(serializer.LoadGangsters());
			// combatSaved is set by HandleStart and cleared in HandleResult, so energy and the
			// NEW-marker cleanup happen once per fight, even when the fight is resumed.
			if (!GameManager.instance.profile.combatSaved)
			{
				HandleStart();
			}
		}
	}

	public void OnCombatFinished()
	{
		base.gameObject.active = false;
		UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("Decorations"));
		UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("CombatCommon"));
		// HandleResult must run before SetCurrentMap, because map completion inside the result
		// checks the current map.
		HandleResult();
		if (result.House != null)
		{
			GameManager.instance.SetCurrentMap(result.House.data.map.id);
		}
		else
		{
			GameManager.instance.SetCurrentMap("MapGlobal");
		}
		// Coming from NONE, INTRO or COMBAT goes to MAP_DISTRICT. Otherwise the game returns to
		// the previous state, and switches to MapGlobal first if a map was just completed.
		if (GameManager.instance.GetPreviousState() == GameManager.State.NONE || GameManager.instance.GetPreviousState() == GameManager.State.INTRO || GameManager.instance.GetPreviousState() == GameManager.State.COMBAT)
		{
			GameManager.instance.GoToState(GameManager.State.MAP_DISTRICT);
			return;
		}
		if (result.mapJustCompleted != null)
		{
			GameManager.instance.SetCurrentMap("MapGlobal");
		}
		GameManager.instance.GoToPreviousState();
	}

	private void HandleStart()
	{
		GameManager.instance.profile.combatSaved = true;
		if (result.House != null)
		{
			GameManager.instance.SpendEnergy(result.House.GetRequiredEnergy());
		}
		GameManager.instance.profile.EventStatusChanged();
		// Once a fight starts, every gangster marked NEW loses the mark, then the count is
		// refreshed and the profile is saved.
		foreach (CardGangster item in GameManager.instance.profile.gangstersInventory)
		{
			if (item.attribute == CardGangster.ATTRIBUTE.NEW)
			{
				item.SetAttribute(CardGangster.ATTRIBUTE.NONE);
			}
		}
		GameManager.instance.profile.UpdateNewGangsterCount();
		GameManager.instance.Save();
		CardGangster leader = GameManager.instance.profile.gangsterDeck.GetLeader();
		GameManager.instance.PlayhavenLeaderColor(leader);
	}

	private void HandleResult()
	{
		result.OnCombatFinished(combat.WasVictory(), combat.name);
		GameAnalytics.FightCompleted(result, combat);
		Utils.SendLeaderBoardScore(combat.WasVictory());
		if (result.House != null)
		{
			int lBPoints = result.House.GetLBPoints();
			// Weekly leaderboard points are added only for PVE wins by an authenticated profile
			// (id above 0).
			if (combat.WasVictory() && result.Mode == CombatMode.PVE && GameSpyObject.GameSpy.account.Authenticate_ProfileId > 0)
			{
				GameSpyObject.Instance.LBProfile.SetNewScore("weekly_regular_wins", lBPoints, LeaderboardProfile.NewScoreAction.ADD);
			}
		}
		if ((bool)PVPBattleSession.Instance)
		{
			PVPBattleSession.LastResult lastResult = (combat.WasVictory() ? PVPBattleSession.LastResult.WIN : PVPBattleSession.LastResult.LOSS);
			PVPBattleSession.Instance.lastGameResult = lastResult;
		}
		// The coop partner is reported on both wins and losses, and the outcome is written into
		// result.pointsWereRecieved.
		PVECoopHelper.FightDone(result.Partner, combat.WasVictory() ? PVPBattleSession.LastResult.WIN : PVPBattleSession.LastResult.LOSS, out result.pointsWereRecieved);
		CommonLogger.CombatEnd(result, combat, GameManager.instance.profile);
		if (!combat.WasVictory())
		{
			if (combat.WasForfeit())
			{
				// A forfeit adds a suffix, so combat "Combat0002" gives
				// "fail_mission_Combat0002_forfeit".
				string text = $"fail_mission_{combat.name}_forfeit";
				GameManager.instance.ShowPlayhaven(text, true);
			}
			else
			{
				GameManager.instance.ShowPlayhaven("fail_mission_" + combat.name, true);
			}
		}
		GameManager.instance.ShowPlayhavenOnFinishCombat(combat.name);
		GameManager.instance.profile.combatSaved = false;
		GameManager.instance.SaveProgressImmediately();
		// After a loss the pending result is cleared. After a win it stays in the profile, so the
		// next Awake reuses it instead of creating the default.
		if (!combat.WasVictory())
		{
			GameManager.instance.profile.combatResult = null;
		}
		Bot.ReactionIfPlanned("WaitCombatResult");
	}
}
