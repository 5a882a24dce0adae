/*
 * Saves a running combat to an XML file and restores it on a later start. OnAwake reads any
 * existing save into _combatSave. Save builds a fresh snapshot of the map, profile xp, combat
 * state, each living gangster, drops, coop partner and both five-slot decks, writes it, and then
 * drops the in-memory copy. NeedStarted checks whether the save still matches the player's profile
 * and sets the static _needLoad flag if it does; otherwise it empties the save's lists and
 * rewrites the file. The Set and Load methods act only while a save is held, the profile's
 * combatSaved flag is set and _needLoad is true. LoadGangsters clears _needLoad once it has
 * applied the save, so the restore runs once.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using UnityEngine;

public class CombatSerializer
{
	/// <summary>
	/// Name of the one file that OnAwake reads and that Save and NeedStarted write.
	/// </summary>
	private const string saveFileName = "combatsave.xml";
    private CombatRules _rules;
    /// <summary>
    /// Holds the save read by OnAwake. It is null when no file could be read, when the file held
    /// another type (the "as" cast yields null), or after Save has finished.
    /// </summary>
    private CombatSave _combatSave;
    /// <summary>
    /// Static, so it is shared by every instance and outlives any single serializer. NeedStarted
    /// sets it when the save matches the profile; LoadGangsters clears it after a restore, and
    /// NeedStarted clears it when the save is rejected.
    /// </summary>
    private static bool _needLoad = false;

    public CombatSerializer()
    {
    }

    /// <summary>
    /// Any exception thrown while reading is swallowed and leaves _combatSave null, which turns
    /// every later restore step into a no-op.
    /// </summary>
    public void OnAwake(CombatRules rules)
    {
        _rules = rules;

        _combatSave = null;
        try
        {
            _combatSave = StorageManager.ReadXml(saveFileName, typeof(CombatSave)) as CombatSave;
        }
        catch (Exception)
        {
        }
    }

    public void Save()
    {
        // Nothing is saved without a profile or while a tutorial step is active. NeedStarted
        // refuses to load under the same tutorial check.
        if (GameManager.instance.profile == null || !String.IsNullOrEmpty(GameManager.instance.profile.Tutorialstep))
            return;

        _combatSave = new CombatSave();

        _combatSave.version = Consts.VERSION_OF_SAVE;

        // Falls back to a fixed map id when no current map is set.
        _combatSave.mapName = GameManager.instance.GetCurrentMap() != null ? GameManager.instance.GetCurrentMap().id : "CombatDocksTopDown";
        _combatSave.xp = GameManager.instance.profile.xp;

        _combatSave.combatName = _rules.result.Name;
        _combatSave.auto = _rules.combat.auto.IsActive();

        // The house field is only set when the result has a house; SetHouse skips an empty id.
        if (_rules.result.House != null)
            _combatSave.house = _rules.result.House.id;

        // If any step below throws, WriteXml is never reached, so this call writes nothing to the
        // file.
        try
        {
            _combatSave.wave = _rules.combat.wave;
            _combatSave.activeSide = _rules.combat.side;
            _combatSave.turn = _rules.combat.turn;

            _combatSave.combatGangsters = new List<CombatGangsterSave>();
            // Walks both scene sides (0 and 1) and every spawner slot. Only gangsters with Health
            // above 0 get an entry, keyed by side and slot index, so LoadDeck reads a missing
            // entry as a dead gangster.
            for (int sceneSide = 0; sceneSide < 2; ++sceneSide)
            {
                for (int i = 0; i < CombatSpawner.gangstersNumber; ++i)
                {
                    Gangster gang = _rules.finder.GetGangster(sceneSide, i);
                    if (gang != null && gang.Health > 0)
                    {
                        CombatGangsterSave gangSave = new CombatGangsterSave();
                        
                        gangSave.sceneSide = sceneSide;
                        gangSave.id = i;
                        gangSave.name = _rules.combat.GetCardGangsterFromDeck(gang).id;

                        gangSave.covered = gang.Covered;

                        gangSave.opponentId = gang.OpponentId;
                        gangSave.supportId = gang.SupportId;

                        gangSave.health = gang.Health;
                        
                        gangSave.counters = gang.Counters;

                        ActiveAction activeAction = _rules.actionsManager.FindActiveGangsterAction(gang);
                        // Without an active action, the defaults are 0 turns till finish, a
                        // subeffect counter of 0 and 2 turns till active.
                        gangSave.abilityEffectTurnsTillFinish = activeAction ? activeAction.effect.turnsTillFinish : 0;
                        gangSave.abilitySubeffectCounter = activeAction ? activeAction.subeffectCounter : 0;
                        gangSave.abilityTurnsTillActive = activeAction ? activeAction.turnsTillActive : 2;

                        _combatSave.combatGangsters.Add(gangSave);
                    }
                }
            }

            // The drop ids and levels are copied into new lists one element at a time.
            _combatSave.dropIds = new List<string>();
            List<string> dropIds = _rules.result.GetDropCharIds();
            foreach (string id in dropIds)
                _combatSave.dropIds.Add(id);

            _combatSave.dropLevels = new List<int>();
            List<int> dropLevels = _rules.result.GetDropCharLevels();
            foreach (int level in dropLevels)
                _combatSave.dropLevels.Add(level);

            // Partner data is written only when the partner has a user identity. LoadDeck treats a
            // partner value of 0 as having no partner.
            if (_rules.result.Partner != null)
            {
                UserIdentity userIdentity = _rules.result.Partner.GetUserIdentity();
                if (userIdentity != null)
                {
                    _combatSave.partner = userIdentity.gamespyId;
                    _combatSave.partnerLevel = _rules.result.Partner.GetPlayerLevel();
                    _combatSave.partnerName = _rules.result.Partner.GetPlayerName();
                    // The relation is stored as its int value; LoadDeck casts it back to Relation.
                    _combatSave.partnerRelation = (int)_rules.result.Partner.GetRelation();
                    _combatSave.partnerLastPlayed = _rules.result.Partner.GetLastPlayed();

                    CardGangster cardGangster = _rules.result.Partner.GetLeaderCard();
                    _combatSave.partnerGangster = cardGangster.id;
                    _combatSave.partnerGangsterLevel = cardGangster.level;
                }
            }

            GangsterDeck enemyDeck = _rules.combat.enemyDesc.deck;
            _combatSave.enemyDeck = new List<CombatDeckGangsterSave>();
            // Always writes exactly five entries, using a blank entry for an empty slot, so list
            // positions match deck slots. LoadDeck and NeedStarted both index these lists by slot
            // number.
            for (int i = 0; i < 5; ++i)
            {
                CombatDeckGangsterSave deckGangSave = new CombatDeckGangsterSave();

                CardGangster cardGangster = enemyDeck[i] as CardGangster;
                if (cardGangster != null)
                {
                    deckGangSave.id = cardGangster.id;
                    deckGangSave.level = cardGangster.level;
                    deckGangSave.xp = (int)cardGangster.xp;
                }

                _combatSave.enemyDeck.Add(deckGangSave);
            }

            // This snapshot of the player's deck is read only by NeedStarted, to tell whether the
            // profile changed after saving.
            GangsterDeck gangsterDeck = GameManager.instance.profile.gangsterDeck;
            _combatSave.gangsterDeck = new List<CombatDeckGangsterSave>();
            for (int i = 0; i < 5; ++i)
            {
                CombatDeckGangsterSave deckGangSave = new CombatDeckGangsterSave();

                CardGangster cardGangster = gangsterDeck[i] as CardGangster;
                if (cardGangster != null)
                {
                    deckGangSave.id = cardGangster.id;
                    deckGangSave.level = cardGangster.level;
                    deckGangSave.xp = (int)cardGangster.xp;
                }

                _combatSave.gangsterDeck.Add(deckGangSave);
            }

            StorageManager.WriteXml(saveFileName, _combatSave);
        }
        catch (Exception)
        {
        }

        // Cleared after writing, so in this session the restore methods do nothing until OnAwake
        // reads the file again.
        _combatSave = null;
    }

    /// <summary>
    /// Applies the saved combat name only while a restore is pending. An empty saved name leaves
    /// the result unchanged.
    /// </summary>
    public void SetCombatName(CombatResult result)
    {
        try
        {
		    if (_combatSave != null && GameManager.instance.profile.combatSaved && _needLoad)
            {
                if (!String.IsNullOrEmpty(_combatSave.combatName))
                    result.SetCombatName(_combatSave.combatName);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Teleports the main camera to the wave position. This happens only when the combat has more
    /// than one wave and is on its last wave. A missing CombatCamera component skips it.
    /// </summary>
    public void SetCameraPosition()
    {
        try
        {
		    if (_combatSave != null && GameManager.instance.profile.combatSaved && _needLoad)
            {
                CombatCamera combatCamera = Camera.main.GetComponent<CombatCamera>();
                if (combatCamera != null && _rules.combat.IsLastWave() && _rules.combat.deckCreator.GetWavesNumber() > 1)
                {
                    combatCamera.StartWave(false, false, _rules.combat.OnCameraPositionChanged);
                    combatCamera.TeleportCamera();
                }
            }
        }
        catch (Exception)
        {
        }
    }

    public void SetHouse(CombatResult result)
    {
        try
        {
		    if (_combatSave != null && GameManager.instance.profile.combatSaved && _needLoad)
            {
                if (!String.IsNullOrEmpty(_combatSave.house))
                {
                    // Looks up the saved house id in the profile's house progression. A null entry
                    // leaves the result's house untouched.
                    CardHouse house = GameManager.instance.profile.houseProgression[_combatSave.house];
                    if (house != null)
                        result.SetHouse(house);
                }
            }
        }
        catch (Exception)
        {
        }
    }

    public void LoadDeck(CombatResult result)
    {
        try
        {
		    if (_combatSave != null && GameManager.instance.profile.combatSaved && _needLoad)
            {
                // Restores the wave number before the decks are rebuilt.
                _rules.combat.wave = _combatSave.wave;

                GangsterDeck gangsterDeck = GameManager.instance.profile.gangsterDeck;
                // When a partner was saved, it is rebuilt from the stored fields, set on the
                // result, and its leader card is placed into player deck slot 4.
                if (_combatSave.partner != 0)
                {
                    int gamespyId = _combatSave.partner;
                    string playerName = _combatSave.partnerName;
                    int playerLevel = _combatSave.partnerLevel;
                    CardGangster partnerGangster = CardGangster.CreateGangsterCard(_combatSave.partnerGangster, _combatSave.partnerGangsterLevel);
                    Relation relation = (Relation)_combatSave.partnerRelation;
                    DateTime lastPlayed = _combatSave.partnerLastPlayed;
                    CoopPartner coopPartner = new CoopPartner(gamespyId, playerName, playerLevel, partnerGangster, relation, lastPlayed);
                    _rules.result.SetPartner(coopPartner);

                    gangsterDeck[4] = partnerGangster;
                }

                List<CombatGangsterSave> combatGangsters = _combatSave.combatGangsters;
                // Marks a player slot dead when it has no card or has no saved living gangster on
                // our side. Example: slot 2 holds a card, but the save has our-side ids 0, 1 and 3
                // only, so SetDead(ourSide, 2) is called.
                for (int i = 0; i < 5; ++i)
                {
                    CombatGangsterSave gangSave = null;

                    if (gangsterDeck[i] != null)
                        gangSave = combatGangsters.Find(item => item.id == i && item.sceneSide == CombatSpawner.ourSide);

                    if (gangSave == null)
                    {
                        _rules.combat.SetDead(CombatSpawner.ourSide, i);
                    }
                }

                GangsterDeck enemyDeck = new GangsterDeck();
                List<CombatDeckGangsterSave> combatEnemyDeck = _combatSave.enemyDeck;
                string[] enemyDeckIds = new string[5];
                int[] enemyDeckLevels = new int[5];
                // Rebuilds the enemy deck so that only enemies alive at save time keep their saved
                // id and level. A slot whose enemy was killed gets the id "nul" and level 0.
                for (int i = 0; i < 5; ++i)
                {
                    enemyDeckIds[i] = "nul";
                    enemyDeckLevels[i] = 0;

                    // Indexes the saved enemy list by slot, relying on Save always writing five
                    // entries.
                    if (combatEnemyDeck[i] != null)
                    {
                        CombatGangsterSave gangSave = combatGangsters.Find(item => item.id == i && item.sceneSide == CombatSpawner.enemySide);
                        if (gangSave != null)
                        {
                            enemyDeckIds[i] = combatEnemyDeck[i].id;
                            enemyDeckLevels[i] = combatEnemyDeck[i].level;
                        }
                    }
                }
                enemyDeck.LoadForCombat(enemyDeckIds, enemyDeckLevels, 1, null);

                // Replaces the combat's enemy deck with the rebuilt one.
                _rules.combat.enemyDesc.deck = enemyDeck;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Called only from LoadGangsters. Re-adds the saved drops when both lists are present.
    /// </summary>
    private void LoadDrops()
    {
        try 
        {
            if (_combatSave.dropIds != null && _combatSave.dropLevels != null)
                _rules.result.AddDrops( _combatSave.dropIds, _combatSave.dropLevels, _rules.combat);

            // Money is not stored in the save; a money drop is generated from the restored wave
            // number instead.
            _rules.result.AddedMoney.Add(_rules.combat.drop.GenerateMoneyDrop(_rules.combat.wave));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Writes each saved gangster's counters back onto the gangster found at its side and slot.
    /// Entries with no matching gangster are skipped.
    /// </summary>
    private void LoadCounters()
    {
        try
        {
		    if (_combatSave != null && GameManager.instance.profile.combatSaved && _needLoad)
            {
                List<CombatGangsterSave> combatGangsters = _combatSave.combatGangsters;
                for (int i = 0; i < combatGangsters.Count; ++i)
                {
                    CombatGangsterSave gangSave = combatGangsters[i];
                    Gangster gang = _rules.finder.GetGangster(gangSave.sceneSide, gangSave.id);
                    if (gang != null)
                        gang.Counters = gangSave.counters;
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Returns true only when the saved state was applied. It returns false when no restore is
    /// pending or when a step threw.
    /// </summary>
    public bool LoadGangsters()
    {
        try
        {
		    if (_combatSave != null && GameManager.instance.profile.combatSaved && _needLoad)
            {
                List<CombatGangsterSave> combatGangsters = _combatSave.combatGangsters;
                // Restores the active side and turn before the gangsters themselves.
                _rules.combat.side = _combatSave.activeSide;
                _rules.combat.turn = _combatSave.turn;


                for (int i = 0; i < combatGangsters.Count; ++i)
                {
                    CombatGangsterSave gangSave = combatGangsters[i];
                    Gangster gang = _rules.finder.GetGangster(gangSave.sceneSide, gangSave.id);
                    if (gang != null)
                    {
                        gang.Covered = gangSave.covered;
                        gang.OpponentId = gangSave.opponentId;
                        gang.SupportId = gangSave.supportId;
                        gang.SetHealthQuiet(gangSave.health);

                        gang.Counters = gangSave.counters;

                        ActiveAction activeAction = _rules.actionsManager.FindActiveGangsterAction(gang);
                        // Restores the ability timing. A still-running effect (turnsTillFinish
                        // above 0) has its target side re-determined. A positive subeffect counter
                        // switches an in-a-row target to all targets.
                        if (activeAction)
                        {
                            activeAction.effect.turnsTillFinish = gangSave.abilityEffectTurnsTillFinish;
                            if (activeAction.effect.turnsTillFinish > 0)
                                activeAction.target.DetermineSideAndG2();

                            activeAction.subeffectCounter = gangSave.abilitySubeffectCounter;
                            if (activeAction.subeffectCounter > 0 && activeAction.target.HasTargetsInARow())
                                activeAction.target.ChangeToAll();

                            activeAction.turnsTillActive = gangSave.abilityTurnsTillActive;
                        }

                        // Sends a TeleportToTarget message so each restored gangster jumps to its
                        // wave position.
                        _rules.post.MessageToVisual("TeleportToTarget", gang, _rules.finder.GetWavePosition(gang.SceneSide, gang.SceneId));
                    }
                }

                // Runs the all-dead check once the saved health values are in place.
                _rules.combat.OnCheckAllDead();

                _rules.combat.auto.activeOnStart = _combatSave.auto;

                LoadCounters();
                LoadDrops();

                // If an exception is thrown before this line, _needLoad stays true.
                _needLoad = false;
                return true;
            }
        }
        catch (Exception)
        {
        }

        return false;
    }

    /// <summary>
    /// Returns true when a loadable save matches the profile. To match, the profile xp must be
    /// equal, and the first four deck slots must agree on id, level and xp (truncated to int, as in
    /// Save). Slot 4 is not compared, because LoadDeck puts the partner card there.
    /// </summary>
    public bool NeedStarted()
    {
        try
        {
            if (_combatSave != null && GameManager.instance.profile.combatSaved && GameManager.instance.profile != null && String.IsNullOrEmpty(GameManager.instance.profile.Tutorialstep))
            {
                // Set before the comparison; a mismatch resets it to false further down.
                _needLoad = true;                                                                                                    
                bool equal = true;
                GangsterDeck gangsterDeck = GameManager.instance.profile.gangsterDeck;
                List<CombatDeckGangsterSave> combatGangsterDeck = _combatSave.gangsterDeck;

                int profilexp = GameManager.instance.profile.xp;
                if (profilexp != _combatSave.xp)
                    equal = false;

                if (equal == true)
                {
                    for (int i = 0; i < 4; ++i)
                    {
                        CardGangster cardGangster = gangsterDeck[i] as CardGangster;
                        CombatDeckGangsterSave combatGangster = combatGangsterDeck[i];

                        if (cardGangster == null && combatGangster == null)
                            continue;

                        // An empty deck slot still matches a saved entry whose id is empty, which
                        // is the blank entry Save writes for an empty slot.
                        if (cardGangster == null && combatGangster != null)
                        {
                            if (String.IsNullOrEmpty(combatGangster.id))
                                continue;

                            equal = false;
                            break;
                        }

                        if (cardGangster != null && combatGangster == null)
                        {
                            equal = false;
                            break;
                        }

                        int xp = (int)cardGangster.xp;
                        if (!cardGangster.id.Equals(combatGangster.id) || cardGangster.level != combatGangster.level || xp != combatGangster.xp)
                        {
                            equal = false;
                            break;
                        }
                    }
                }

                if (equal)
                {
                    // On a match, the saved map becomes the current map before returning true.
                    GameManager.instance.SetCurrentMap(_combatSave.mapName);
                    return true;
                }
            }

            // Reached whenever the save is held but was not accepted. The save's deck and gangster
            // lists are emptied and rewritten, while map, xp, drop and partner fields are kept.
            if (_combatSave != null)
            {
                _needLoad = false;

                _combatSave.enemyDeck.Clear();
                _combatSave.gangsterDeck.Clear();
                _combatSave.combatGangsters.Clear();

                StorageManager.WriteXml(saveFileName, _combatSave);
            }

        }
        catch (Exception)
        {
        }

        return false;
    }
}
