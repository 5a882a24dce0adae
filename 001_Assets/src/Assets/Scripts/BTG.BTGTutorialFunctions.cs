/*
 * Runs the tutorial's scripted actions for a card-collecting combat game: each handler below takes
 * a TutorialStep (a few take none), reads its space-separated idParam, and changes the player
 * profile, the menus or the live combat. Combat handlers share the _rules field, which only
 * GenerateEnemyDeck assigns, so that handler must have run before any handler that uses _rules
 * without a null check. Handlers that must wait start a coroutine that polls once per frame and
 * calls Tutorial.FinishFunctionIfExist with the handler's own name when its condition holds. Most
 * instant handlers make that call directly at their end. The ShowTip variants without a coroutine,
 * ShowProgress and the two ShowTipFor…Gangster searches never make it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BTGTutorialFunctions : TutorialFunctions {
    /// <summary>
    /// Live combat rules, found with FindObjectOfType in GenerateEnemyDeck. Only LoadPrecombat and
    /// RestoreAfterTutorial check it for null; every other use assumes it is set.
    /// </summary>
    CombatRules _rules;

    public override void Awake() {
        base.Awake();
    }

    /// <summary>
    /// idParam needs at least ten ids: the combat id, then nine gangster ids as three tiers of
    /// three (strongest, midrange, weakest). With fewer ids, reading the missing index throws.
    /// </summary>
    public void LoadCombat(TutorialStep step) {
        string[] ids = step.idParam.Split(' ');

        // Resets the profile to a fresh start: level 0, and the deck and gangster inventory are
        // emptied, so a repeated run does not pile up gangsters from an earlier one.
        GameManager.instance.profile.levelIndex = 0;

        GameManager.instance.profile.gangsterDeck.Reset();
        GameManager.instance.profile.gangstersInventory.RemoveAllItems();

        // To revoke earned money and gained XP.
        if (GameManager.instance.profile.xp > 0) {
            // Adding the negated current XP brings XP to exactly zero.
            GameManager.instance.profile.AddXP(-GameManager.instance.profile.xp);
            // The money taken back is the rewardMoney of the combat data under ids[0]. It is only
            // deducted when XP is above zero, so a profile with zero XP keeps its money.
            GameManager.instance.profile.AddMoney(-((DataCombat)GameManager.instance.database[ids[0]]).rewardMoney, GWalletTransaction.CREDIT_IN_GAME_AWARD, "LoadCombat: " + step.name);
        }
        
        string[] strongest = new string[] { ids[1], ids[2], ids[3] };
        string[] midrange  = new string[] { ids[4], ids[5], ids[6] };
        string[] weakest   = new string[] { ids[7], ids[8], ids[9] };
        // Random.Range with ints excludes the upper bound, so group is 0, 1 or 2, one column
        // shared by all three tiers.
        int group = Random.Range(0, 3);

        // Takes one gangster per tier from the same column. For example, group 1 picks ids[2],
        // ids[5] and ids[8].
        string[] gangstersIds = new string[] { strongest[group], midrange[group], weakest[group] };

        // index advances only when a gangster is added, so a null database entry leaves no gap and
        // the deck is filled from slot 0 upward.
        int index = 0;
        for (int i = 0; i < gangstersIds.Length; ++i) {
            DataGangster dataGangster = (DataGangster)GameManager.instance.database[gangstersIds[i]];
            if (dataGangster == null) {
                continue;
            }
            CardGangster cardGangster = GameManager.instance.profile.AddGangster(dataGangster);
            GameManager.instance.profile.gangsterDeck.SetItem(cardGangster, index++);
        }

        // The combat is set up in PVE mode with no opponent data before the state change to COMBAT
        // is requested.
        CombatRules.InitFutureCombat(ids[0], null, CombatRules.CombatMode.PVE, null);

        GameManager.instance.GoToState(GameManager.State.COMBAT);

        Tutorial.FinishFunctionIfExist("LoadCombat");

        GameManager.instance.ShowPlayhaven("tutorial_start", false);
        
        GameAnalytics.LevelUpDistribution(1, 1);
    }

    public void LoadGang(TutorialStep step) {
        MenuManager menu = MenuManager.instance;
        // Opens the gang screen on its HAND tab.
        menu.GoGangAtPage(TAB_PAGE.HAND);
        
        Tutorial.FinishFunctionIfExist("LoadGang");
    }

    public void DisableScroll(TutorialStep step) {
        // Does nothing to the lists unless the PopupGangsters window is currently shown. The step
        // is still finished either way.
        GameObject popupGangsters = WindowManager.instance.GetShownWindow("PopupGangsters");
        if (popupGangsters) {
            PopupGangsters popup = popupGangsters.GetComponent<PopupGangsters>();
            DisableScrollByName(popup.scrollList);
            DisableScrollByName(popup.scrollListAll);
            DisableScrollByName(popup.scrollListDeck);
        }
        Tutorial.FinishFunctionIfExist("DisableScroll");
    }

    /// <summary>
    /// Strips the hold action from each CardGangsterView that GetComponentsInChildren finds under
    /// the list, then turns off the list's own control. GetComponentsInChildren without arguments
    /// skips inactive objects, so views created later keep their hold action. That is why
    /// WaitSelectingAndHideTip calls DisableScroll again when the selection changes.
    /// </summary>
    void DisableScrollByName(PageScrollList list) {
        if (!list)
            return;

        CardGangsterView[] views = list.GetComponentsInChildren<CardGangsterView>();

        foreach (CardGangsterView view in views) {
            view.actionHold = null;
        }

        list.controlIsEnabled = false;
    }

    /// <summary>
    /// Mirror of DisableScrollByName: gives each view its own OnHoldAction back and turns list
    /// control on again. RestoreAfterTutorial uses it.
    /// </summary>
    void EnableScrollByName(PageScrollList list) {
        if (!list)
            return;

        CardGangsterView[] views = list.GetComponentsInChildren<CardGangsterView>();

        foreach (CardGangsterView view in views) {
            view.actionHold = view.OnHoldAction;
        }

        list.controlIsEnabled = true;
    }

    public void LoadRecruit(TutorialStep step) {
        ShopConfig config = GameManager.instance.GetShopConfig();
        ShopConfigGroup shopGroup = config.FindGroup("TutorialGroup");
        Money packMoney = null;
        
        foreach (ShopConfigGroup.Reference reference in shopGroup.itemRefs) {
            packMoney = (GameManager.instance.database[reference.itemId] as DataPack).cost;
        }

        // Exactly 4 or 6 gangsters in the inventory skips the hire screen. With 4, 4 - 4 = 0 < 2
        // jumps to StepFight3. With 6, 6 - 4 = 2 jumps to StepGang2. Any other count opens the
        // hire popup.
        if (GameManager.instance.profile.gangstersInventory.Count == 6
        ||  GameManager.instance.profile.gangstersInventory.Count == 4) {

            if (GameManager.instance.profile.gangstersInventory.Count - 4 < 2) {
                Tutorial.ScrollToStep("StepFight3");
            } else {
                Tutorial.ScrollToStep("StepGang2");
            }
            return;
        }

        MenuManager menu = MenuManager.instance;
        menu.GoHire();

        // Assumes GoHire has already shown PopupHire at this point, since GetShownWindow's result
        // is used without a check.
        PopupHire popupHire = WindowManager.instance.GetShownWindow("PopupHire").GetComponent<PopupHire>();
        popupHire.SetPackCategoryHCName("TutorialGroup");

        Tutorial.FinishFunctionIfExist("LoadRecruit");
    }

    public void LoadRegularRecruit(TutorialStep step) {
        ShopConfig config = GameManager.instance.GetShopConfig();
        ShopConfigGroup shopGroup = config.FindGroup("SPGroup");
        Money packMoney = null;
        
        // When the loop ends, packMoney holds the cost of the last pack listed in SPGroup. That is
        // the price checked below.
        foreach (ShopConfigGroup.Reference reference in shopGroup.itemRefs) {
            packMoney = (GameManager.instance.database[reference.itemId] as DataPack).cost;
        }

        // A player who cannot afford that pack is sent to StepUseFriends, and the hire screen is
        // not opened.
        if (GameManager.instance.profile.IsMoneyEnough(packMoney) == false) {
            Tutorial.ScrollToStep("StepUseFriends");
            return;
        }

        MenuManager menu = MenuManager.instance;
        menu.GoHire();

        PopupHire popupHire = WindowManager.instance.GetShownWindow("PopupHire").GetComponent<PopupHire>();
        // Switches the hire popup to its GANG tab by message rather than by a direct call.
        popupHire.SendMessage("SetTabPage", TAB_PAGE.GANG);

        Tutorial.FinishFunctionIfExist("LoadRegularRecruit");
    }

    public void LoadMap() {
        // Takes no step argument and finds the MenuManager by searching the scene instead of
        // through MenuManager.instance.
        MenuManager menu = (MenuManager)FindObjectOfType(typeof(MenuManager));
        menu.SendMessage("GoProgressDistrict");

        Tutorial.FinishFunctionIfExist("LoadMap");
    }

    void LoadPrecombat(TutorialStep step) {
        // Lets a combat left over from an earlier step finish before the precombat flow starts.
        if (_rules) {
            _rules.OnCombatFinished();
        }

        StartCoroutine(WaitPartnersAndLoadPrecombat(step));
    }

    IEnumerator WaitPartnersAndLoadPrecombat(TutorialStep step) {
        // Waits until the GameSpy object exists, no scene is loading, no game state change is
        // pending and a MenuManager is present.
        while (GameSpyObject.Instance == null || GameManager.instance.sceneManager.AreScenesLoading()  || GameManager.instance.changeState || !MenuManager.instance) {
            yield return new WaitForEndOfFrame();
        }

        // idParam is used as the key into the profile's house progression. The house's map becomes
        // the current map before anything else happens.
        CardHouse house = GameManager.instance.profile.houseProgression[step.idParam];
        GameManager.instance.SetCurrentMap(house.data.map.id);

        // For a house already DONE, tries three jumps in order: to a WaitMenu step, then (after
        // finishing this one) to another LoadPrecombat step, then to LoadGang. The first jump that
        // succeeds ends the coroutine. If none succeeds, the code falls through and opens the
        // fight as for any other house.
        if (house.status == CardHouse.STATUS.DONE) {
            if (Tutorial.ScrollToFunctionIfExist("WaitMenu")) {
                yield break;
            }
            
            Tutorial.FinishFunctionIfExist("LoadPrecombat");
            
            if (Tutorial.ScrollToFunctionIfExist("LoadPrecombat")) {
                yield break;
            }
            
            if (Tutorial.ScrollToFunctionIfExist("LoadGang")) {
                yield break;
            }
        }
        Tutorial.FinishFunctionIfExist("LoadPrecombat");
            
        MenuManager menu = MenuManager.instance;
        // Hides the status bar's cancel button so the player cannot back out of the fight screen.
        menu.statusBar.ShowCancelButton(false);
        menu.GoFight(house);
    }

    void WaitFadeout(TutorialStep step) {
        StartCoroutine(WaitFadeoutAndFinishStep());
    }

    IEnumerator WaitFadeoutAndFinishStep() {
        // Finishes once no scene is loading and no fade-in is running.
        while (GameManager.instance.sceneManager.AreScenesLoadingOrFadeIn()) {
            yield return new WaitForEndOfFrame();
        }
        Tutorial.FinishFunctionIfExist("WaitFadeout");
    }

    void WaitActors() {
        StartCoroutine(WaitActorsAndFinishStep());
    }

    IEnumerator WaitActorsAndFinishStep() {
        // Polls the combat each frame until it no longer waits for actors.
        while (_rules.combat.WaitsActors()) {
            yield return new WaitForEndOfFrame();
        }
        Tutorial.FinishFunctionIfExist("WaitActors");
    }

    void WaitVictory() {
        StartCoroutine(WaitVictoryAndFinishStep());
    }

    IEnumerator WaitVictoryAndFinishStep() {
        // Victory means the enemy side has no fighters left. The step is not finished before that.
        while (_rules.combat.GetFightersNumber(CombatSpawner.enemySide) > 0) {
            yield return new WaitForEndOfFrame();
        }
        Tutorial.FinishFunctionIfExist("WaitVictory");
    }

    void WaitMenu(TutorialStep step) {
        StartCoroutine(WaitMenuAndFinishStep());
    }

    IEnumerator WaitMenuAndFinishStep() {
        while (GameManager.instance.sceneManager.AreScenesLoading() || GameManager.instance.changeState || !MenuManager.instance) {
            yield return new WaitForEndOfFrame();
        }
        // Once the menu is ready, it is sent OnPopupClosed before the step finishes.
        MenuManager.instance.SendMessage("OnPopupClosed");
        Tutorial.FinishFunctionIfExist("WaitMenu");
    }

    public void RemoveCombatButtons(TutorialStep step) {
        // An idParam of exactly "all" passes true to Limit; any other value passes false.
        _rules.combat.Limit(step.idParam == "all");
        CombatBar combatBar = (CombatBar)FindObjectOfType(typeof(CombatBar));
        // Routes the next-turn button through this class's OnNextTurn, so the tutorial can refuse
        // to end a turn. RestoreAfterTutorial points it back at the combat's own handler.
        combatBar.buttonNextTurn.SetAction(OnNextTurn);
        Tutorial.FinishFunctionIfExist("RemoveCombatButtons");
    }

    public void GenerateEnemyDeck(TutorialStep step) {
        _rules = (CombatRules)FindObjectOfType(typeof(CombatRules));
        // idParam is a space-separated list of enemy gangster ids for the deck creator.
        _rules.combat.deckCreator.SetEnemyGangsters(step.idParam.Split(' '));
        Tutorial.FinishFunctionIfExist("GenerateEnemyDeck");
    }

    public void OnNextTurn() {
        CombatBar combatBar = (CombatBar)FindObjectOfType(typeof(CombatBar));

        // The check applies only when the next-turn button has no TutorialBlinking component and
        // the selector records no action yet. Then the turn is refused if any of our gangsters has
        // a bad target, or, with cover not blocked by the adviser, any has bad cover.
        if (!combatBar.buttonNextTurn.GetComponent<TutorialBlinking>() && !_rules.selector.wasAction) {
            if (_rules.finder.FindNumber(CombatSpawner.ourSide, "OnLooksBadTargeter") != 0
            ||  (!_rules.selector.adviser.IsCoverBlocked() && _rules.finder.FindNumber(CombatSpawner.ourSide, "OnLooksBadCoverer") != 0)) {

                gui.HideAll();

                // The refusal text comes from the Tutorial.xls table "Messages", row
                // "StepGiveOrders", column "Text param(locale)". That value is a localization key
                // resolved by Strings.GetString. The early return keeps the turn from advancing.
                Table dataTable = GameManager.instance.config.FindTable("Tutorial.xls", "Messages");
                Table dataRow = dataTable.FindRow("StepGiveOrders");
                string localized = dataRow.GetValue("Text param(locale)");

                WindowManager.instance.ShowSimplePopup().Init(string.Empty, Zenmetor.Localization.Strings.GetString(localized), Zenmetor.Localization.Strings.GetString("IDS_TEXTS_BTN_OK"), null);
                return;
            }
        }
        _rules.combat.NextTurn();
    }

    public void BlockForAll(TutorialStep step) {
        _rules.selector.adviser.SetBlockedButtons(step.idParam);
        Tutorial.FinishFunctionIfExist("BlockForAll");
    }

    public void BlinkOrder(TutorialStep step) {
        _rules.selector.adviser.SetAdvises(step.idParam);
        Tutorial.FinishFunctionIfExist("BlinkOrder");
    }

    public void TuneDrop(TutorialStep step) {
        // Nothing to do.
        Tutorial.FinishFunctionIfExist("TuneDrop");
    }

    public void TuneCounters(TutorialStep step) {
        string[] ids = step.idParam.Split(' ');
        // idParam lists one counter value per slot, side index 0 first, then side index 1. The
        // value for side s, slot i sits at s * gangstersNumber + i. A slot without a gangster
        // still uses up its position. Counters are reset to the new maximum.
        for (int s = 0; s < 2; ++s) {
            for (int i = 0; i < CombatSpawner.gangstersNumber; ++i) {
                if (_rules.finder.GetGangster(s, i)) {
                    Gangster g = _rules.finder.GetGangster(s, i);
                    g.maxCounters = int.Parse(ids[s * CombatSpawner.gangstersNumber + i]);
                    g.Counters = g.maxCounters;
                }
            }
        }
        Tutorial.FinishFunctionIfExist("TuneCounters");
    }

    public void RemoveEnemyAbilities(TutorialStep step) {
        // Removes the action objects of each enemy gangster present, so the enemy has no abilities
        // to use.
        for (int i = 0; i < CombatSpawner.gangstersNumber; ++i) {
            Gangster g = _rules.finder.GetGangster(CombatSpawner.enemySide, i);
            if (g) {
                _rules.actionsManager.DestroyActionsForGangster(g);
            }
        }
        Tutorial.FinishFunctionIfExist("RemoveEnemyAbilities");
    }

    public void TuneLeaderAbilityCounter(TutorialStep step) {
        // The leader is our side's slot 0. idParam is "cooldown" or "cooldown abilityId".
        Gangster leader = _rules.finder.GetGangster(CombatSpawner.ourSide, 0);
        // With a second token, the leader gets that active ability. The card's data is replaced by
        // its Clone() before abilityActive is changed, and RestoreLeader later puts back the
        // database entry. Actions are then rebuilt for our whole side so the new ability has an
        // action.
        if (step.idParam != string.Empty && step.idParam.Contains(" ")) {
            leader.activeAbilityName = step.idParam.Split(' ')[1];
            CardGangster cardLeader = _rules.combat.GetCardGangsterFromDeck(leader);
            cardLeader.data = cardLeader.data.Clone();
            cardLeader.data.abilityActive = (DataAction)GameManager.instance.database[leader.activeAbilityName];

            for (int i = 0; i < CombatSpawner.gangstersNumber; ++i) {
                Gangster g = _rules.finder.GetGangster(CombatSpawner.ourSide, i);
                if (g) {
                    _rules.actionsManager.CreateActionsForGangster(null, null, g);
                }
            }
        }

        ActiveAction action = _rules.actionsManager.FindActiveGangsterAction(leader);
        if (action) {
            // The first token is parsed as the cooldown in turns whenever the leader has an active
            // action, so idParam must then start with an integer.
            action.cooldownTurns = int.Parse(step.idParam.Split(' ')[0]);
            action.ResetCooldown();
        }
        // Moves the selection to the leader only when something is already selected.
        if (_rules.selector.Target) {
            _rules.selector.Target = leader;
        }
        Tutorial.FinishFunctionIfExist("TuneLeaderAbilityCounter");
    }

    public void RestoreLeader(TutorialStep step) {
        CardGangster cardLeader = _rules.combat.GetCardGangsterFromDeck(CombatSpawner.ourSide, 0);
        // Reloads the leader card's data from the database by its id, replacing any clone that
        // TuneLeaderAbilityCounter put in place.
        cardLeader.data = (DataGangster)GameManager.instance.database[cardLeader.data.id];
        Tutorial.FinishFunctionIfExist("RestoreLeader");
    }

    public void CreateAbilities(TutorialStep step) {
        // Rebuilds actions for each gangster present on both sides (side indices 0 and 1), for
        // example after RemoveEnemyAbilities.
        for (int s = 0; s < 2; ++s) {
             for (int i = 0; i < CombatSpawner.gangstersNumber; ++i) {
                Gangster g = _rules.finder.GetGangster(s, i);
                 if (g) {
                    _rules.actionsManager.CreateActionsForGangster(null, null, g);
                 }
             }
        }
        Tutorial.FinishFunctionIfExist("CreateAbilities");
    }

    public void HideAdviceBlinking(TutorialStep step) {
        // Only the exact string "true" passes true.
        _rules.selector.adviser.HideBlinking(step.idParam == "true");
        Tutorial.FinishFunctionIfExist("HideAdviceBlinking");
    }
    
    public void TuneAllies(TutorialStep step) {
        // Nothing to do.
        Tutorial.FinishFunctionIfExist("TuneAllies");
    }

    public void ShowTipWhileWaitTapAttackButton(TutorialStep step) {
        gui.ShowTip(step);
    }

    public void ShowTipWhileWaitTapSupportButton(TutorialStep step) {
        gui.ShowTip(step);
    }

    public void ShowTipWhileCombat(TutorialStep step) {
        gui.ShowTip(step);
    }

    public void ShowTipWhileCovering(TutorialStep step) {
        gui.ShowTip(step);
        StartCoroutine(WaitCoveringAndHideTip());
    }

    IEnumerator WaitCoveringAndHideTip() {
        // The total is read once, when the coroutine starts. Progress shows covered over total:
        // with 3 gangsters and 1 uncovered it reads 2 of 3. Because StartCoroutine runs the body
        // up to the first yield at once, a side with nobody uncovered finishes the step before
        // ShowTipWhileCovering returns.
        int count = _rules.finder.FindNumber(CombatSpawner.ourSide, "OnLooksAll");
        while (true) {
            int uncovered = _rules.finder.FindNumber(CombatSpawner.ourSide, "OnLooksUncovered");
            if (uncovered == 0) {
                break;
            }
            gui.SetProgressCounter(count - uncovered, count);
            yield return new WaitForEndOfFrame();
        }
        Tutorial.FinishFunctionIfExist("ShowTipWhileCovering");
    }

    public void ShowTipWhileTargeting(TutorialStep step) {
        gui.ShowTip(step);
        StartCoroutine(WaitTargetingAndHideTip(step.idParam));
    }

    IEnumerator WaitTargetingAndHideTip(string idParam) {
        int count = _rules.finder.FindNumber(CombatSpawner.ourSide, "OnLooksAll");
        // Holds the last seen OpponentId per slot, starting at 0. Bad targeters are recounted only
        // in frames where some OpponentId changed. If every OpponentId is still 0 on the first
        // pass, no change is seen, badTargeters stays 0 and the step finishes at once.
        int[] opponents = new int[CombatSpawner.gangstersNumber];
        int badTargeters = 0;
        while (true) {
            bool opponentsChanged = false;
            for (int i = 0; i < CombatSpawner.gangstersNumber; ++i ) {
                if (opponents[i] != _rules.finder.GetGangster(CombatSpawner.ourSide, i).OpponentId) {
                    opponentsChanged = true;
                    opponents[i] = _rules.finder.GetGangster(CombatSpawner.ourSide, i).OpponentId;
                }
            }
            
            if (opponentsChanged) {
                // idParam "ideal" counts gangsters whose target is not ideal. Any other value
                // counts only bad targeters.
                badTargeters = _rules.finder.FindNumber(CombatSpawner.ourSide, idParam == "ideal" ? "OnLooksNotIdealTargeter" : "OnLooksBadTargeter");
            }
            if (badTargeters == 0) {
                break;
            }
            // With idParam "strict" the progress counter is never updated. The wait itself is the
            // same.
            if (idParam != "strict") {
                gui.SetProgressCounter(count - badTargeters, count);
            }
            yield return new WaitForEndOfFrame();
        }
        Tutorial.FinishFunctionIfExist("ShowTipWhileTargeting");
    }

    public void ShowTipWhileSelectingMaterial(TutorialStep step) {
        PopupGangsters popup = WindowManager.instance.GetShownWindow("PopupGangsters").GetComponent<PopupGangsters>();
        // Highlights the first list item whose first card view is neither in the deck
        // (FindGangsterIndex gives -1) nor selected. If no item matches, step.highlighted stays as
        // it was.
        for (int i = 0; i < popup.scrollList.Count; ++i) {
            CardGangsterView[] views = popup.scrollList.GetItems()[i].transform.GetComponentsInChildren<CardGangsterView>();
            if (GameManager.instance.profile.gangsterDeck.FindGangsterIndex(views[0].card) == -1 && !views[0].scard.selected) {
                step.highlighted = views[0].name;
                break;
            }
        }

        gui.ShowTip(step);
        StartCoroutine(WaitSelectingAndHideTip(step));
    }

    IEnumerator WaitSelectingAndHideTip(TutorialStep step) {
        PopupGangsters popup = WindowManager.instance.GetShownWindow("PopupGangsters").GetComponent<PopupGangsters>();
        int oldCount = popup.GetSelectedGangsterCount();
        // idParam is the number of selections to wait for, while the progress display always shows
        // the count out of 2.
        while (popup.GetSelectedGangsterCount() < int.Parse(step.idParam)) {
            if (oldCount != popup.GetSelectedGangsterCount()) {
                DisableScroll(step);
                oldCount = popup.GetSelectedGangsterCount();
            }
            gui.SetProgressCounter(popup.GetSelectedGangsterCount(), 2);
            yield return new WaitForEndOfFrame();
        }
        Tutorial.FinishFunctionIfExist("ShowTipWhileSelectingMaterial");
    }

    public void ShowTipForBestTarget(TutorialStep step) {
        Gangster curGangster = _rules.selector.Target;

        // Sides are 0 and 1, so 1 - SceneSide is the side opposing the selected gangster.
        int best = _rules.finder.FindTarget(curGangster, 1 - curGangster.SceneSide, "bestTarget");
        
        // The found index is shown 1-based. For best = 2, "X{0}" becomes "X3", and a text without
        // {0} gets "3" appended. Both selected and highlighted are changed on the step object
        // itself.
        if (step.selected.Contains("{0}")) {
            step.selected = step.selected.Replace("{0}", (best + 1).ToString());
        } else {
            step.selected += best + 1;
        }
        
        if (step.highlighted.Contains("{0}")) {
            step.highlighted = step.highlighted.Replace("{0}", (best + 1).ToString());
        } else {
            step.highlighted += best + 1;
        }

        // The step's function is renamed to "ShowTip" before it is handed to the tip GUI.
        step.function = "ShowTip";

        gui.ShowTip(step);
    }

    public void ShowTipForWorseDamager(TutorialStep step) {
        // Appends the 1-based slot of our idle gangster with the lowest damage to the highlighted
        // name.
        step.highlighted += (_rules.finder.FindTarget(null, CombatSpawner.ourSide, "lowestDamageIdler") + 1);
        step.function = "ShowTip";

        gui.ShowTip(step);
    }

    public void ShowTipForBestDamager(TutorialStep step) {
        step.highlighted += (_rules.finder.FindTarget(null, CombatSpawner.ourSide, "highestDamage") + 1);
        step.function = "ShowTip";

        gui.ShowTip(step);
    }

    public void ShowTipForWeakest(TutorialStep step) {
        step.highlighted += (_rules.finder.FindTarget(null, CombatSpawner.ourSide, "lowestHP") + 1);
        step.function = "ShowTip";

        gui.ShowTip(step);
    }

    public void ShowTipForGangstersWithGreenTargets(TutorialStep step) {
        List<Gangster> gangsters = _rules.finder.FindAll(CombatSpawner.ourSide, "OnLooksWithGoodTarget");
        if (gangsters.Count > 0) {
            // Replaces every "1" in highlighted with the first matching gangster's 1-based
            // SceneId. For SceneId 2, "X1" becomes "X3". With no match, the text is kept.
            step.highlighted = step.highlighted.Replace("1", (gangsters[0].SceneId + 1).ToString());
        }
        step.function = "ShowTip";

        gui.ShowTip(step);
    }
    
    public void ShowTipWhileBestDamagerCounter(TutorialStep step) {
        gui.ShowTip(step);
        int best = _rules.finder.FindTarget(null, CombatSpawner.ourSide, "highestDamage");
        Gangster gangster = _rules.finder.GetGangster(CombatSpawner.ourSide, best);
        StartCoroutine(WaitBestDamagerCounterAndHideTip(gangster));
    }

    IEnumerator WaitBestDamagerCounterAndHideTip(Gangster g) {
        while (g.Counters > 0) {
            // Progress is supporters over supporters plus remaining counters: 1 supporter and 2
            // counters left shows 1 of 3. The step finishes when counters reach 0.
            gui.SetProgressCounter(g.GetSupportersNumber(), g.Counters + g.GetSupportersNumber());
            yield return new WaitForEndOfFrame();
        }
        Tutorial.FinishFunctionIfExist("ShowTipWhileBestDamagerCounter");
    }

    public void BlockForHighestDamage(TutorialStep step) {
        int best = _rules.finder.FindTarget(null, CombatSpawner.ourSide, "highestDamage");
        Gangster g = _rules.finder.GetGangster(CombatSpawner.ourSide, best);
        // The adviser receives idParam together with the side and scene id of our highest-damage
        // gangster, so the blocking targets that one gangster.
        _rules.selector.adviser.SetBlockedButtons(step.idParam, g.SceneSide, g.SceneId);
        Tutorial.FinishFunctionIfExist("BlockForHighestDamage");
    }
    
    public void BlockForWeakest(TutorialStep step) {
        int best = _rules.finder.FindTarget(null, CombatSpawner.ourSide, "lowestHP");
        Gangster g = _rules.finder.GetGangster(CombatSpawner.ourSide, best);
        _rules.selector.adviser.SetBlockedButtons(step.idParam, g.SceneSide, g.SceneId);
        Tutorial.FinishFunctionIfExist("BlockForWeakest");
    }

    public void ShowTipTillNextWave(TutorialStep step) {
        gui.ShowTip(step);
        // Captures the current wave number now. The coroutine compares against it.
        StartCoroutine(WaitNextWaveAndHideTip(_rules.combat.wave));
    }

    IEnumerator WaitNextWaveAndHideTip(int wave) {
        // Finishes only when the wave number differs from the captured one, the combat object is
        // active and the spawner is not spawning.
        while (_rules.combat.wave == wave || !_rules.combat.gameObject.active || _rules.spawner.spawning) {
            yield return new WaitForEndOfFrame();
        }
        Tutorial.FinishFunctionIfExist("ShowTipTillNextWave");
    }

    public void ShowTipForBestDamagerWhileBestDamagerCounterNull(TutorialStep step) {
        int best = _rules.finder.FindTarget(null, CombatSpawner.ourSide, "highestDamage");
        Gangster gangster = _rules.finder.GetGangster(CombatSpawner.ourSide, best);
        step.highlighted += (best + 1);
        gui.ShowTip(step);
        StartCoroutine(WaitBestDamagerCounterNullAndHideTip(gangster));
    }

    IEnumerator WaitBestDamagerCounterNullAndHideTip(Gangster g) {
        // Waits until the gangster's counters are 0 and it has at least maxCounters supporters.
        // Progress shows supporters over maxCounters.
        while (g.Counters > 0 || g.GetSupportersNumber() < g.maxCounters) {
            gui.SetProgressCounter(g.GetSupportersNumber(), g.maxCounters);
            yield return new WaitForEndOfFrame();
        }
        Tutorial.FinishFunctionIfExist("ShowTipForBestDamagerWhileBestDamagerCounterNull");
    }

    public void ShowTipWhileSupporting(TutorialStep step) {
        gui.ShowTip(step);
        Gangster gangster = _rules.finder.GetGangster(CombatSpawner.ourSide, _rules.finder.FindTarget(null, CombatSpawner.ourSide, "lowestHP"));
        List<Gangster> gangsters = _rules.finder.FindAll(CombatSpawner.ourSide, "OnLooksAll");
        // allCount is our side's size minus the supported gangster itself, which caps the wait.
        // For example, with two gangsters, one supporter is enough.
        StartCoroutine(WaitTwoSupportersAndAndHideTip(gangster, gangsters.Count - 1));
    }

    IEnumerator WaitTwoSupportersAndAndHideTip(Gangster g, int allCount) {
        while (g.GetSupportersNumber() < 2 && g.GetSupportersNumber() < allCount) {
            // Progress shows 0 while the gangster is not Covered, even if supporters exist.
            gui.SetProgressCounter(g.Covered ? g.GetSupportersNumber() : 0, 2);
            yield return new WaitForEndOfFrame();
        }
        Tutorial.FinishFunctionIfExist("ShowTipWhileSupporting");
    }

    public void ShowTipForLastGangster(TutorialStep step) {
        CardGangster last = GameManager.instance.profile.gangstersInventory.GetLastItem();
        // Tries the object names highlighted + "0" through highlighted + "9", looking for the view
        // that shows the last card in the inventory.
        for (int i = 0; i < 10; ++i) {
            GameObject viewObject = GameObject.Find(step.highlighted + i);
            if (!viewObject) {
                continue;
            }
            CardGangsterView view = viewObject.GetComponent<CardGangsterView>();
            if (view && view.card == last) {
                step.highlighted = step.highlighted + i;
                step.function = "ShowTip";
                gui.ShowTip(step);
            }
        }
    }

    public void ShowTipForMaxLevelGangster(TutorialStep step) {
        PopupGangsters popup = WindowManager.instance.GetShownWindow("PopupGangsters").GetComponent<PopupGangsters>();
        // Jumps the all-gangsters list to each index from 0 to 49 and scans the items loaded
        // there. The first card that has max level and is not CantEvolveNever gets the tip. If
        // none is found, no tip is shown.
        for (int iPage = 0; iPage < 50; ++iPage) {
            popup.scrollListAll.ScrollToItemIndexInstantly(iPage);
            for (int i = 0; i < popup.scrollListAll.Count; ++i) {
                CardGangsterView[] views = popup.scrollListAll.GetItems()[i].transform.GetComponentsInChildren<CardGangsterView>();
                foreach (CardGangsterView view in views) {
                    if (!view.card.CantEvolveNever() && view.card.HasLevelMax()) {
                        // Scrolls with ScrollToItemIndex to the matching position so the
                        // highlighted card is brought into view.
                        popup.scrollListAll.ScrollToItemIndex(System.Math.Max(iPage + i, 0), 0);
                        step.highlighted = view.name;
                        step.function = "ShowTip";
                        gui.ShowTip(step);
                        return;
                    }
                }
            }
        }
    }

    public void PrepareEvolve(TutorialStep step) {
        // Uses the first scene object named "CardGangsterView" as the card to evolve.
        CardGangsterView view = GameObject.Find("CardGangsterView").GetComponent<CardGangsterView>();
        CardGangster card = view.card;

        // Credits exactly the evolve price, so the player can afford the evolution.
        GameManager.instance.profile.AddMoney(card.data.evolvePrice, GWalletTransaction.CREDIT_IN_GAME_AWARD, "PrepareEvolve: " + step.name);
        
        // Adds each required material gangster to the profile and appends its id plus a space to
        // TutorialEvolveMaterial. Null requirement entries are skipped.
        foreach (DataGangster data in card.data.evolveRequires) {
            if (data == null) {
                continue;
            }
            GameManager.instance.profile.AddGangster(data);
            GameManager.instance.profile.TutorialEvolveMaterial += data.id + " ";
        }

        PopupGangsters popup = WindowManager.instance.GetShownWindow("PopupGangsters").GetComponent<PopupGangsters>();
        // Refreshes the popup so the new material cards appear in its lists.
        popup.SendMessage("RefreshContent");

        Tutorial.FinishFunctionIfExist("PrepareEvolve");
    }
    
    public void AwardPoints(TutorialStep step) {
        // idParam is an integer placed in Money's third field. When the profile cannot afford that
        // amount, the full amount is added, not the shortfall. For example, needing 50 while
        // holding 30 leaves the profile with 80.
        Money needed = new Money(0, 0, int.Parse(step.idParam));
        if (!GameManager.instance.profile.IsMoneyEnough(needed)) {
            GameManager.instance.profile.AddMoney(needed, GWalletTransaction.CREDIT_IN_GAME_AWARD, "TutorialAward: " + step.name);
        }
        Tutorial.FinishFunctionIfExist("AwardPoints");
    }

    public void RestoreAfterTutorial(TutorialStep step) {
        // Undoes the combat changes: clears blocked buttons, points next-turn back at the combat's
        // own handler and restores the leader's card data. The _rules check lets this run when no
        // combat was set up.
        if (_rules) {
            _rules.selector.adviser.SetBlockedButtons(string.Empty);
            CombatBar combatBar = (CombatBar)FindObjectOfType(typeof(CombatBar));
            combatBar.buttonNextTurn.SetAction(_rules.combat.OnNextTurn);
            RestoreLeader(step);
        }

        GameObject popupGangsters = WindowManager.instance.GetShownWindow("PopupGangsters");
        if (popupGangsters) {
            PopupGangsters popup = popupGangsters.GetComponent<PopupGangsters>();
            popup.SendMessage("RefreshContent");
            // Gives hold actions and list control back to all three gangster lists when that popup
            // is shown.
            EnableScrollByName(popup.scrollList);
            EnableScrollByName(popup.scrollListAll);
            EnableScrollByName(popup.scrollListDeck);
        }

        Tutorial.FinishFunctionIfExist("RestoreAfterTutorial");
    }

    public void SetCombatActiveSide(TutorialStep step) {
        // Initiative is enabled only when idParam parses to the enemy side's index.
        _rules.combat.initiativeEnabled = (int.Parse(step.idParam) == CombatSpawner.enemySide);
        Tutorial.FinishFunctionIfExist("SetCombatActiveSide");
    }

    public void MakeAISelfish(TutorialStep step) {
        _rules.enemyAI.MakeSelfish();
        Tutorial.FinishFunctionIfExist("MakeAISelfish");
    }

    public void MakeAILazy(TutorialStep step) {
        _rules.enemyAI.MakeLazy();
        Tutorial.FinishFunctionIfExist("MakeAILazy");
    }

    public void MakeAIDaltonian(TutorialStep step) {
        _rules.enemyAI.MakeDaltonian();
        Tutorial.FinishFunctionIfExist("MakeAIDaltonian");
    }

    public void AddRewardSoft(TutorialStep step) {
        // The reward amount is built by Money's string constructor directly from idParam.
        GameManager.instance.profile.AddMoney(new Money(step.idParam), GWalletTransaction.CREDIT_IN_GAME_AWARD, "AddRewardSoft: " + step.name);
        Tutorial.FinishFunctionIfExist("AddRewardSoft");
    }

    public void ShowProgress(TutorialStep step) {
        CombatGUI combatGUI = (CombatGUI)FindObjectOfType(typeof(CombatGUI));
        if (combatGUI) {
            // More than one token in idParam selects the longer completion delay (4.8 seconds
            // instead of 3.4). Without a CombatGUI, no delay is set, but the progress visual is
            // still shown.
            if (step.idParam.Split(' ').Length > 1) {
                combatGUI.onCompleteScreen = OnCompleteScreenForFirstProgress;
            } else {
                combatGUI.onCompleteScreen = OnCompleteScreen;
            }
        }
        gui.ShowProgressVisual(step);
    }

    public void ClosePrecombat(TutorialStep step) {
        WindowManager.instance.CloseCurWindow();
        Tutorial.FinishFunctionIfExist("ClosePrecombat");
    }

    public void ShowPrecombatAfterInitiative(TutorialStep step) {
        // Opens the partners list with null data and records in the profile that initiative was
        // explained.
        PopupPartnersList popup = WindowManager.instance.ShowWindow<PopupPartnersList>("PopupPartnersList");
        popup.SetData(null);
        GameManager.instance.profile.TutorialInitiativeExplained = true;
        Tutorial.FinishFunctionIfExist("ShowPrecombatAfterInitiative");
    }

    /// <summary>
    /// Completion-screen callback: sets the delay that CombatGUI receives by reference.
    /// </summary>
    public void OnCompleteScreen(ref float delay) {
        delay = 3.4f;
    }

    public void OnCompleteScreenForFirstProgress(ref float delay) {
        delay = 4.8f;
    }
}
