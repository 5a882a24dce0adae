/*
 * Builds and tears down the gangsters of a combat scene, one slot per side and index, and records
 * them in a shared CombatScene that the rules' post and finder also read. OnAwake must run before
 * any spawn. It looks up CombatRules, initializes post and finder with the scene, creates the
 * corpse holder and binds each side's spawn points. SpawnGangster then assembles one slot: the
 * visual, the logic Gangster, its weapons, model, support markers, GUI binding and weapon visual.
 * The coroutines fill slots one per frame and hold the public spawning flag while they run, while
 * the kill, revive and destroy methods pass lifecycle events to the rules and clear slots.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

[XmlRoot("combat_spawner")]
public class CombatSpawner : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Side indices are the first index of every [side][slot] table here; side 0 reads the
    /// "OurGangsters" root and side 1 the "EnemyGangsters" root.
    /// </summary>
    public static int ourSide   = 0;
    public static int enemySide = 1;

    /// <summary>
    /// Slots per side: OnAwake reads this many children from each side root, so each root needs at
    /// least this many children.
    /// </summary>
    public static int gangstersNumber = 5;
    /// <summary>
    /// Sent as the damage amount to every gangster of a side before SpawnAnimationTest refills it.
    /// </summary>
    public static int maxValue        = 9999;

    /// <summary>
    /// Shared slot tables; post and finder receive this instance in OnAwake, so they see the
    /// assignments that SpawnGangster makes.
    /// </summary>
    CombatScene _scene = new CombatScene();

    private CombatRules _rules;
    private CombatGUI _gui;
    private RaysStore _raysStore;
    /// <summary>
    /// Created in OnAwake; handed to every gangster visual and emptied of its active children by
    /// DestroyChalkLines.
    /// </summary>
    private UnityEngine.GameObject _corpsesStore = null;

    /// <summary>
    /// Set at the start of each coroutine and cleared only when that coroutine runs to its end.
    /// </summary>
    public bool spawning;
    /// <summary>
    /// Indexed by side id, so each side gets its own visual prefab.
    /// </summary>
    public GangsterVisual[] gangsterVisualPrefabs = new GangsterVisual[2];
    public UnityEngine.GameObject gangsterPrefab;
    public UnityEngine.GameObject weaponPrefab;
    public RGSupportCurve supportCurvePrefab;
    public UnityEngine.GameObject supportCirclePrefab;
    public CharacterModelController modelPrefab;
    public WeaponVisual weaponVisualPrefab;
	
	/// <summary>
	/// One material store shared by every character model this spawner creates.
	/// </summary>
	MaterialsStore _sceneMaterials = new MaterialsStore();
	
    public void OnAwake(CombatGUI gui) {
        _gui   = gui;

        _rules = UnityEngine.Object.FindObjectOfType(typeof(CombatRules)) as CombatRules;
		// Post is initialized first because finder's Init takes post as an argument.
		_rules.post.Init(_scene);
		_rules.finder.Init(_scene, _rules.post, _rules.combat);

        // New objects
        _raysStore = transform.FindChild("RaysStore").GetComponent<RaysStore>();
        _corpsesStore = new UnityEngine.GameObject("CorpsesStore");
        _corpsesStore.transform.parent = transform;
        _corpsesStore.transform.localPosition = UnityEngine.Vector3.zero;

        for (int i = 0; i < 2; i++) {
            UnityEngine.GameObject scenes = UnityEngine.GameObject.Find(i == ourSide ? "OurGangsters" : "EnemyGangsters");
            for (int j = 0; j < gangstersNumber; ++j) {
                // Child j of the side root becomes spawn slot [i][j]; the child order in the scene
                // therefore fixes the slot ids.
                _scene.gangsterSpawns[i][j] = scenes.transform.GetChild(j).GetComponent<Spawn>();
                _scene.gangsterSpawns[i][j].Enumerate(i, j, this, _rules.post, _rules.finder);
            }
        }
    }

    /// <summary>
    /// A null card does nothing. Otherwise the method creates every object for slot
    /// [sideId][spawnId], wires them to each other, and writes the scene tables last.
    /// </summary>
    public void SpawnGangster(CardGangster card, int sideId, int spawnId) {
        if (card == null) {
            return;
        }

        CombatMonoBehaviour spawn = _scene.gangsterSpawns[sideId][spawnId];
        string name = card.data.id;
        // The visual starts at the spawn point's pose and is moved to the finder's spawn position
        // once its model is set.
        GangsterVisual gVis = UnityEngine.Object.Instantiate(gangsterVisualPrefabs[sideId], spawn.transform.position, spawn.transform.rotation) as GangsterVisual;
        gVis.transform.parent = transform;
        gVis.Enumerate(sideId, spawnId, this, _rules.post, _rules.finder);
		
		// The card's id selects the row in gangsters.xls; the same id also fills the Gangster and
		// its Equipment below.
		GameManager.instance.config.FillObject(gVis, "gangsters.xls", 0, name);

        Gangster o     = (UnityEngine.Object.Instantiate(gangsterPrefab) as UnityEngine.GameObject).GetComponent<Gangster>();
		
		GameManager.instance.config.FillObject(o, "gangsters.xls", 0, name);

        o.transform.position = gVis.transform.position;
        // Parenting the logic Gangster under the visual makes it follow the visual's movement.
        o.transform.parent   = gVis.transform;
        o.Enumerate(sideId, spawnId, this, _rules.post, _rules.finder);
        o.Name               = name;
        // The slot is registered with the combat before card data is applied to the gangster.
        _rules.combat.AddGangster(sideId, spawnId);
        o.SetDataFromCardAndCombat(card, _rules.combat.ratio, _rules.selector);
        o.weapon     = (UnityEngine.Object.Instantiate(weaponPrefab) as UnityEngine.GameObject).GetComponent<Weapon>();
		// The weapon row is looked up by o.weaponName, so the gangster must already be filled
		// before this line.
		GameManager.instance.config.FillObject(o.weapon, "weapons.xls", 0, o.weaponName);
		
        o.weapon.transform.parent = o.transform;
        o.weapon.transform.localPosition = UnityEngine.Vector3.zero;
        o.weapon.transform.localRotation = UnityEngine.Quaternion.identity;

        int rarity = (GameManager.instance.database[name] as DataGangster).rarity;
        // Rarity picks the sound volume index: rarity 1 or 2 gives 0, and rarity 5 gives (5 - 1) /
        // 2 = 2, the third shoot sound. Clamp keeps the result at or below 3 and at or above 0.
        int volume = UnityEngine.Mathf.Clamp((rarity - 1) / 2, 0, 3);

        o.weapon.Enumerate(sideId, spawnId, this, _rules.post, _rules.finder);

        // If no extra weapon is made, addWeapon stays null and the second shoot sound passed below
        // is an empty string.
        Weapon addWeapon = null;
        string weaponGrenade = "WeaponGrenade";
		if (weaponGrenade != string.Empty && weaponGrenade != "Empty") {
            addWeapon     = (UnityEngine.Object.Instantiate(weaponPrefab) as UnityEngine.GameObject).GetComponent<Weapon>();
            addWeapon.transform.parent = o.transform;
            addWeapon.transform.localPosition = UnityEngine.Vector3.zero;        
            addWeapon.transform.localRotation = UnityEngine.Quaternion.identity;
			GameManager.instance.config.FillObject(addWeapon, "weapons.xls", 0, weaponGrenade);
        }

        CharacterModelController m = UnityEngine.Object.Instantiate(modelPrefab) as CharacterModelController;
        Equipment equipment = new Equipment();
		GameManager.instance.config.FillObject(equipment, "gangsters.xls", 0, name);
		
        // The grenade is equipped before m.Init so the model is built with it.
        equipment.Equip(weaponGrenade);
        m.Init(equipment, _sceneMaterials);
        m.SetWeaponName(o.weapon.animationName);
        RGSupportCurve curve = UnityEngine.Object.Instantiate(supportCurvePrefab) as RGSupportCurve;
        UnityEngine.GameObject circle = UnityEngine.Object.Instantiate(supportCirclePrefab) as UnityEngine.GameObject;
        // The slot's GUI entry in _gui.bar must already exist, since it is handed to the visual
        // and filled on the next line.
        gVis.SetModel(
			m,
			_raysStore,
			_corpsesStore,
			_gui.bar.gangsterGuis[sideId][spawnId],
			curve,
			circle);
        _gui.bar.gangsterGuis[sideId][spawnId].SetData(gVis.transform, card, o);
        gVis.TeleportToTarget(_rules.finder.GetSpawnPosition(sideId, spawnId));

        // The weapon model's parent serves as the muzzle; the weapon visual is spawned there,
        // parented to it and reset to unit scale.
        UnityEngine.Transform muzzle = m.WeaponModel.transform.parent;
        WeaponVisual weaponVisual = UnityEngine.Object.Instantiate(weaponVisualPrefab, muzzle.position, muzzle.rotation) as WeaponVisual;
		weaponVisual.name = o.weaponName;
        weaponVisual.SetModels(
			m.WeaponModel,
			m.DualModel,
			m.ActionWeaponModel,
			_raysStore,
			o.weapon.shootSounds[volume],
			addWeapon != null ? addWeapon.shootSounds[volume] : string.Empty);
        weaponVisual.transform.parent = muzzle;
        weaponVisual.transform.localScale = UnityEngine.Vector3.one;
        weaponVisual.Enumerate(sideId, spawnId, this, _rules.post, _rules.finder);
        m.SetListeners(gVis, weaponVisual);
        // Ability actions are created only when the selector's adviser does not block abilities.
        if (!_rules.selector.adviser.IsAbilityBlocked()) {
            _rules.actionsManager.CreateActionsForGangster(card, _rules.combat.ratio, o);
        }
		
        // The scene tables are written only after everything else is set up.
        _scene.weaponVisuals[sideId][spawnId] = weaponVisual;
        _scene.gangsters[sideId][spawnId]     = o;
        _scene.gangsterVisuals[sideId][spawnId] = gVis;
    }
    /// <summary>
    /// Applies the passive action only when one exists and applyPassiveAbility is set, then always
    /// sends OnStartWave to the gangster.
    /// </summary>
    public void MeatNovice(Gangster g, bool applyPassiveAbility) {
        FunctionAction passiveAction = _rules.actionsManager.FindPassiveGangsterAction(g);
        if (passiveAction && applyPassiveAbility) {
            passiveAction.Apply();
        }

        g.post.MessageToGangster("OnStartWave", g);
    }

    /// <summary>
    /// When willRevive is true, result accounting, target clearing and action removal are skipped,
    /// so the gangster keeps its actions; the combat is notified in either case.
    /// </summary>
    public void KillGangster(Gangster g, bool willRevive) {
        if (!willRevive) {
            _rules.result.OnKillGangster(g, _rules.combat);
            if (_rules.selector.Target == g) {
                _rules.selector.Target = null;
            }
            _rules.actionsManager.DestroyActionsForGangster(g);
        }

        _rules.combat.OnKillGangster(g.SceneSide, g.SceneId);
    }

    /// <summary>
    /// Marks the slot alive again in the combat, then restarts the gangster without reapplying its
    /// passive ability.
    /// </summary>
    public void ReviveGangster(Gangster g) {
        _rules.combat.ReviveDead(g.SceneSide, g.SceneId);
        MeatNovice(g, false);
    }

    /// <summary>
    /// Clears the gangster's slot in all three scene tables before destroying its GameObject, so
    /// scene lookups stop finding it.
    /// </summary>
    public void DestroyGangster(Gangster g) {
        int side = g.SceneSide;
        int id   = g.SceneId;

        _scene.gangsters[side][id]       = null;
        _scene.gangsterVisuals[side][id] = null;
        _scene.weaponVisuals[side][id]   = null;

        UnityEngine.Object.Destroy(g.gameObject);
        g = null;
    }

    public void DestroyChalkLines() {
        // Active children are collected first and destroyed afterwards; inactive children are left
        // in place.
        System.Collections.Generic.List<UnityEngine.GameObject> liveChildren = new System.Collections.Generic.List<UnityEngine.GameObject>();
        foreach (UnityEngine.Transform child in _corpsesStore.transform) {
            if (child.gameObject.active) {
                liveChildren.Add(child.gameObject);
            }
        }

        liveChildren.ForEach(delegate(UnityEngine.GameObject child) {
            UnityEngine.Object.Destroy(child);
        });
    }

    void Update() {
    }

    /// <summary>
    /// Fills every slot of a side with copies of one named gangster. It stores the card, sets
    /// reviveChance to 0, deals maxValue damage, and waits frame by frame until the finder reports
    /// that side empty. It then spawns one slot per frame.
    /// </summary>
    public IEnumerator SpawnAnimationTest(string gangsterName, int side) {
        spawning = true;
        _rules.combat.animationTest[side] = new CardGangster(GameManager.instance.database[gangsterName]);
        _rules.post.MessageToSetGangsterParams("reviveChance", side, 0);
        _rules.post.MessageToGangsters("OnTakeDamage", side, maxValue);
        while (_rules.finder.AreGangsters(side, false)) {
            yield return null;
        }

        for (int j = 0; j < gangstersNumber; ++j) {
            SpawnGangster(_rules.combat.animationTest[side], side, j);
            Gangster g = _scene.gangsters[side][j];

            MeatNovice(g, true);
            // Drop is recalculated after each spawn over the whole side array, including slots not
            // yet refilled in this loop.
            _rules.combat.drop.CalculateDrop(_scene.gangsters[side], _rules.combat);

            // Effects already active are applied to the newcomer so it matches gangsters that were
            // present earlier.
            foreach (FunctionAction effect in _rules.actionsManager.FindGangsterEffects(g)) {
                effect.target.ApplyToNovice(g, effect);
            }

            _rules.post.MessageToSelfVisual("OnReviveVisual", g);
            _rules.post.MessageToGangster("OnStart", g);
            yield return null;
        }

        spawning = false;
    }

    /// <summary>
    /// A side of -1 spawns both sides, and any other value spawns only that side. Each slot takes
    /// one frame, even when it is empty.
    /// </summary>
    public IEnumerator SpawnCombatSceneAndCalculateDrop(Combat combat, CombatResult result, int side) {
        spawning = true;

        for (int i = 0; i < 2; ++i) {
            if (side != -1 && i != side) {
                continue;
            }

            // Clears any animation-test card left for this side.
            _rules.combat.animationTest[i] = null;
            for (int j = 0; j < gangstersNumber; ++j) {
                CardGangster card = combat.GetCardGangsterFromDeck(i, j);
                if (card != null && !combat.IsDead(i, j)) {
                    SpawnGangster(card, i, j);
                } else if (card != null) {
                   _gui.bar.gangsterGuis[i][j].SetData(null, card, null);
                }
                yield return null;
            }
        }

        // Drop is always calculated from the enemy side, whichever side was spawned.
        combat.drop.CalculateDrop(_scene.gangsters[enemySide], combat);
        Tutorial.FinishFunctionIfExist("WaitLoadGangsters");
        spawning = false;
    }

    /// <summary>
    /// Starts Unity's unused-asset unload and keeps spawning set for one frame.
    /// </summary>
    public IEnumerator UnloadUnusedAssets() {
        spawning = true;
        UnityEngine.Resources.UnloadUnusedAssets();
        yield return null;
        spawning = false;
    }
}
