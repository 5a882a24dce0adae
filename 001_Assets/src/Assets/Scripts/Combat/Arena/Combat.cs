/*
 * Drives one arena fight through its waves and turns for two sides indexed by CombatSpawner.
 * Control passes through flags polled in Update. A wave start waits for runners, then a turn
 * starts; NextTurn waits for actors and then for shooters, after which the side flips and the next
 * turn starts. Per-side fighter counts and dead-slot flags decide when a wave ends, leading to the
 * next wave, the win, or a revive offer. OnAwake must run first, since it stores the rules and GUI
 * every other method uses.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Combat : MonoBehaviour, IFillableFromTable
{
    public CardGangster[] animationTest = new CardGangster[2];

    public bool multiplayer = false;
    public bool initiativeEnabled = true;

    public int wave;
    public int turn;
    /// <summary>
    /// Side whose turn it is; stays -1 until SetSide first runs.
    /// </summary>
    public int side = -1;

    public CombatDeckDescription enemyDesc;

    public CombatDrop drop = new CombatDrop();
    public CombatDeckCreator deckCreator = new CombatDeckCreator();
    public CombatRatio ratio = new CombatRatio();
    public AutoCombat auto = new AutoCombat();

    /// <summary>
    /// Will we revive at the next arena.
    /// </summary>
    private bool    _wasRevive = false;
    /// <summary>
    /// Did we forfeit the combat?
    /// </summary>
    private bool    _wasForfeit = false;
    /// <summary>
    /// Time till show LeaveCombatView and stop timer.
    /// </summary>
    private float   _timeTillFinishAnimation = 0;

    /// <summary>
    /// If some gangster currently running.
    /// </summary>
    private bool    _waitRunners = false;
    /// <summary>
    /// If some gangster currently shooting.
    /// </summary>
    private bool    _waitShooters = false;
    /// <summary>
    /// If some gangster currently have turn.
    /// </summary>
    private bool    _waitActors = false;

    /// <summary>
    /// Revive counter for this current combat attemption.
    /// </summary>
    private int         _reviveCount = 0;

    private CombatRules _rules;
    private CombatGUI   _gui;

    /// <summary>
    /// Living fighters per side; IsFinished and WasVictory read these counts.
    /// </summary>
    private int[]   _fighters = new int[2];
    /// <summary>
    /// Dead-slot flags per side; the inner arrays only exist after OnAwake.
    /// </summary>
    private bool[][] _isDeadPlace = new bool[2][];
    
    #region Initialize
    /// <summary>
    /// Needs _rules from OnAwake. The initiative switch is read for the current wave, with 0
    /// meaning off; the drop, ratio and deck sections read the same row.
    /// </summary>
    bool IFillableFromTable.FillFromTable(Table table)
    {
        if (_rules.enemyAI)
            _rules.enemyAI.abilityCounts = table.GetNotEmptyArrayValue("ai ability count");
        name = table.GetValue("UID");
        initiativeEnabled = GetWaveValue(table.GetNotEmptyArrayValue("InitiativeEnable"), wave) == 0 ? false : true;
        (drop as IFillableFromTable).FillFromTable(table);
        (ratio as IFillableFromTable).FillFromTable(table);
        (deckCreator as IFillableFromTable).FillFromTable(table);
        return true;
    }

    /// <summary>
    /// Wave is zero-based: with 3 generated waves plus a boss, GetWavesNumber gives 4 and the last
    /// wave is index 3.
    /// </summary>
    public bool IsLastWave()
    {
        return wave + 1 == deckCreator.GetWavesNumber();
    }
    public bool IsBossWave()
    {
        return IsLastWave() && deckCreator.boss != string.Empty;
    }

    /// <summary>
    /// Hides the object until OnStart and subscribes the resume handler that OnFinishFinalAnimation
    /// removes.
    /// </summary>
    public void OnAwake(CombatGUI gui, CombatRules rules)
    {
        _reviveCount= 0;

        _rules = rules;
        _gui = gui;

        _gui.OnAwake(OnNextTurn, OnCancelOrders, ForfeitCombat, auto.OnActivateByButton);
        auto.OnAwake(_gui, _rules, OnStartTurn);
        gameObject.SetActiveRecursively(false);

        _isDeadPlace[CombatSpawner.ourSide]   = new bool[CombatSpawner.gangstersNumber];
        _isDeadPlace[CombatSpawner.enemySide] = new bool[CombatSpawner.gangstersNumber];

        GameManager.instance.ServerTimeReceivedAfterResume      += OnReturnFromPause;
    }

    /// <summary>
    /// Returns before starting anything when IsFinished is already true. A saved fight resumes the
    /// current side's turn; a fresh one starts the wave, which picks the starting side.
    /// </summary>
    public void OnStart(bool fromSave)
    {
        gameObject.SetActiveRecursively(true);
        _wasForfeit = false;
        _timeTillFinishAnimation = 0;

        _gui.OnStartVisual(wave, deckCreator.GetWavesNumber(), turn, OnCameraPositionChanged);

        _rules.post.MessageToGangsters("OnStart");

        _rules.enemyAI.FindTactic(wave);
        auto.FindAITactic();

        if (IsFinished())
            return;

        if (fromSave)
        {
            _rules.actionsManager.MessageToActions("OnRestoreFromSave", true);
            _rules.actionsManager.MessageToActions("OnCheckAbilityReady", true);
            _gui.UpdateAbilityCointers(_rules.actionsManager.GetCounters());
            auto.OnActivateFromSave();
            OnStartTurn();
        }
        else
        {
            OnStartWave();
        }

        _rules.actionsManager.InvokePassives(fromSave);
    }

    public void OnStartWave()
    {
        // Update waits until no gangster answers OnLooksRunner, then OnFinishRun starts the first
        // turn.
        _waitRunners = true;
        _gui.OnStartWaveVisual(wave, deckCreator.GetWavesNumber());

        Bot.SimpleReaction("Startwave", _rules.post);

        _rules.actionsManager.MessageToActions("ClearEnemyEffect", true);
        _rules.post.MessageToGangsters("OnStartWave");

        SetSide(GetStarterSide());
    }

    private void OnReturnFromPause()
    {
        _gui.ShowOptions();
    }

    public void OnCameraPositionChanged()
    {
        _rules.post.MessageToVisuals("OnPositionChanged", null);
    }

    public void OnFinishRun()
    {
        _gui.OnFinishRunVisual();
        OnStartTurn();

        Tutorial.FinishFunctionIfExist("WaitRunners");
    }

    /// <returns>0 - our player, 1 - enemy</returns>
    private int GetStarterSide()
    {
        // if initiative is diabled
        if (!initiativeEnabled)
            return CombatSpawner.ourSide;

        // if we make revive
        if (_wasRevive)
        {
            // The revive bonus is used once, so only the next wave start after a revive is forced
            // to our side.
            _wasRevive = false;
            return CombatSpawner.ourSide;
        }

        // standart initiative
        int[] our = new int[1];
        int[] enemy = new int[1];
        // Each side's gangsters get their one-element array through OnLookCounters, and the values
        // are read back afterwards; the lower value starts and ties go to the enemy, e.g. 3
        // against 5 gives our side, 4 against 4 the enemy.
        _rules.post.MessageToGangsters("OnLookCounters", CombatSpawner.ourSide, our);
        _rules.post.MessageToGangsters("OnLookCounters", CombatSpawner.enemySide, enemy);
        return our[0] < enemy[0] ? CombatSpawner.ourSide : CombatSpawner.enemySide;
    }

    /// <summary>
    /// Player tries to pass turn manualy.
    /// </summary>
    public void OnNextTurn()
    {
        NextTurn();
    }

    public void OnCancelOrders()
    {
        _rules.selector.CancelOrders();
    }

    /// <summary>
    /// Complete the current turn once all actors are done.
    /// </summary>
    public void NextTurn()
    {
        _gui.OnCompleteTurnVisual(turn, side);
        StartCoroutine(WaitActorsAndNextTurn());
    }
    /// <summary>
    /// Waits out any earlier actor wait, skips a frame, then raises _waitActors again so Update
    /// re-checks that nobody still acts. It then completes the turn for the current side and sets
    /// _waitShooters. Once no actor remains, Update calls OnFinishShooting, which hands the turn to
    /// the other side. The turn counter advances here.
    /// </summary>
    IEnumerator WaitActorsAndNextTurn()
    {
        while(_waitActors)
            yield return new WaitForEndOfFrame();

        yield return new WaitForEndOfFrame();
        _waitActors = true;

        while(_waitActors)
            yield return new WaitForEndOfFrame();

        Tutorial.FinishFunctionIfExist("ShowTip");

        _rules.post.MessageToGangsters("OnCompleteTurn", side);

        _waitShooters = true;

        _rules.selector.wasAction = false;

        if (side == CombatSpawner.ourSide)
            _rules.enemyAI.DetectAgressors();
        else
            auto.DetectAIAgressors();

        turn ++;
    }

    /// <summary>
    /// Finish waiting cycle and go next tutrn.
    /// </summary>
    private void OnFinishShooting()
    {
        // Sides are 0 and 1, so 1 - side gives the other one.
        SetSide(1 - side);
        OnStartTurn();
    }
    /// <summary>
    /// For changing current side via different effects.
    /// </summary>
    public void SetSide(int newSide)
    {
        if(newSide == -1)
            return;

        // The leaving side is restored only on a real switch after turn 0, so a wave's first
        // SetSide and repeat calls for the same side skip it.
        if (side != -1 && side != newSide && turn != 0)
        {
            _rules.post.MessageToGangsters("OnRestoreAfterTurn", side);
            _rules.actionsManager.MessageToActions("OnRestoreAfterTurn", side);
        }

        _rules.post.MessageToGangsters("OnPrepareTurn", newSide);

        _rules.actionsManager.MessageToActions("OnPrepareTurn", newSide);

        // Update now waits for the new side's actors; the state is saved once the side is set.
        _waitActors = true;
        side = newSide;
        _gui.UpdateAbilityCointers(_rules.actionsManager.GetCounters());
        _rules.serializer.Save();
    }
    /// <summary>
    /// In multiplayer only the visuals update. The enemy side gets orders from the enemy AI
    /// coroutine. On our side the auto-combat AI goes first, and the Bot reaction runs only when it
    /// made no orders.
    /// </summary>
    private void  OnStartTurn()
    {
        _gui.OnPrepareTurnVisual(turn, side);

        if(multiplayer)
            return;
        if (side == CombatSpawner.enemySide)
        {
            _gui.OnStartAIVisual(_rules.enemyAI.GetTactic(), side);
            StartCoroutine(_rules.enemyAI.MakeOrders(this));
        }
        else
        {
            if (!auto.MakeAIOrders(this, _gui))
                Bot.SimpleReaction("MakeAIOrders", this);
            Tutorial.FinishFunctionIfExist("WaitEnemyTurn");
        }
    }
    public void MakeOrder()
    {
        _waitActors = true;
    }

    /// <summary>
    /// One branch runs per frame, in priority order: final-animation countdown, runners, actors,
    /// shooters. Shooters use the same OnLooksActors query as actors, so they finish only after the
    /// actor wait clears. The countdown is set by the GUI through OnResultVisual's ref argument and
    /// fires once it drops below zero.
    /// </summary>
    void Update()
    {
        if (_timeTillFinishAnimation > 0)
        {
            _timeTillFinishAnimation -= Time.deltaTime;
            if (_timeTillFinishAnimation < 0)
                OnFinishFinalAnimation();
        }
        else if(_waitRunners)
        {
            if (_rules.finder.FindIndexOf(-1, "OnLooksRunner") == -1)
            {
                _waitRunners = false;
                OnFinishRun();
            }
        }
        else if (_waitActors)
        {
            if (_rules.finder.FindIndexOf(-1, "OnLooksActors") == -1)
                _waitActors = false;
        }
        else if(_waitShooters)
        {
            if (_rules.finder.FindIndexOf(-1, "OnLooksActors") == -1)
            {
                _waitShooters = false;
                OnFinishShooting();
            }
        }
    }

    /// <summary>
    /// Moving wave to the last index makes IsLastWave true, so the result shows as final; Update
    /// finishes the fight when the GUI-set countdown runs out.
    /// </summary>
    public void ForfeitCombat()
    {
        wave = deckCreator.GetWavesNumber() - 1;
        _wasForfeit = true;
        auto.Stop();
        _gui.OnResultVisual(false, true, ref _timeTillFinishAnimation);
    }

    public void OnCriticalError()
    {
        _rules.transform.parent.gameObject.SetActiveRecursively(false);
        _gui.LeaveCombatVisual();
    }

    /// <summary>
    /// Kills the losing side, saves, reports the finish to the rules and removes the resume handler
    /// added in OnAwake.
    /// </summary>
    private void OnFinishFinalAnimation()
    {
        if (_rules.result.House == null)
            Tutorial.ScrollToFunctionIfExist("WaitPostCombat");
        else
            Tutorial.ScrollToFunctionIfExist("WaitDistrictRewardAnim");

        _gui.LeaveCombatVisual();

        _rules.post.MessageToGangsters("OnKill", WasVictory() ? CombatSpawner.enemySide : CombatSpawner.ourSide);

        _rules.serializer.Save();
        _rules.OnCombatFinished();

        GameManager.instance.ServerTimeReceivedAfterResume -= OnReturnFromPause;

        gameObject.active = false;
    }

    /// <summary>
    /// Kills the losing side, then advances the wave and resets the turn and shooter wait before
    /// CreateWave builds the next one.
    /// </summary>
    private void PrepareNextWave()
    {
        _gui.LeaveCombatVisual();

        _rules.post.MessageToGangsters("OnKill", WasVictory() ? CombatSpawner.enemySide : CombatSpawner.ourSide);
        ++ wave;
        turn = 0;
        _waitShooters = false;
        _rules.CreateWave();

        gameObject.SetActiveRecursively(false);
        
        _rules.spawner.DestroyChalkLines();

        gameObject.active = false;
    }

    /// <summary>
    /// With enough money it charges the cost, saves, resets the turn and sets _wasRevive so our
    /// side starts next, then has the rules rebuild the fight. Otherwise the mini bank opens, and
    /// closing it asks about the revive again.
    /// </summary>
    public void Revive()
    {
        Money cost = Helpers.GetReviveCost();
        
        if (GameManager.instance.profile.IsMoneyEnough(cost))
        {
            _rules.spawner.DestroyChalkLines();

            //speend money
            GameManager.instance.profile.SpendMoney(cost, GWalletTransaction.DEBIT_IN_APP_PURCHASE, "Revive");
            GameAnalytics.MoneySpend(cost, GameManager.instance.profile.level, "Revive");
            GameAnalytics.HCConsumablePurchased("Revive", "Gameplay", GameManager.instance.profile.level, cost.hard);
            GameManager.instance.Save();

            _reviveCount ++;
            _wasRevive = true;
            turn = 0;

            gameObject.SetActiveRecursively(false);

            _rules.CreateRevive();

            if (_rules.result.House != null)
                GameAnalytics.ReviveUsed(GameManager.instance.profile.gamespyNickname, GameManager.instance.profile.level, _rules.result.House.id, wave);
        }
        else
        {
            Money needMore = GameManager.instance.profile.GetDeficitMoney(cost);

            _gui.ShowBankMini(needMore, OnBankClosed);

            GameManager.instance.ShowPlayhaven("insufficient_funds_closed_in_revive", true);
        }
    }

    public void OnBankClosed()
    {
        _gui.OnBankClosedVisual();
        _gui.OnAskReviveVisual(Revive, RefuseRevive, _rules.result.House != null ? _rules.result.House.data : null);
    }

    public void RefuseRevive()
    {
        _gui.OnResultVisual(WasVictory(), IsLastWave(), ref _timeTillFinishAnimation);
    }

    /// <summary>
    /// Forfeit is always hidden; with all set the menu button is destroyed too.
    /// </summary>
    public void Limit(bool all)
    {
        if (all)
            Destroy(_gui.bar.menuButton.gameObject);
        _gui.showForfeit = false;
    }

    /// <summary>
    /// Clamps to the last entry, so shorter arrays repeat their final value: {1, 0} at wave 3 gives
    /// 0. values needs at least one element.
    /// </summary>
    public static T GetWaveValue<T>(T[] values, int wave)
    {
        return wave < values.Length ? values[wave] : values[values.Length - 1];
    }
    #endregion

    public CardGangster GetCardGangsterFromDeck(Gangster g)
    {
        // A set animationTest entry replaces the deck card for every gangster on its side.
        if (animationTest[g.SceneSide] != null)
            return animationTest[g.SceneSide];
        return GetCardGangsterFromDeck(g.SceneSide, g.SceneId);
    }

    public CardGangster GetCardGangsterFromDeck(int side, int id)
    {
        // Our side reads the profile deck, the enemy side the enemy description; id -1, ids at or
        // past gangstersNumber and a missing deck give null.
        GangsterDeck  cd = side == CombatSpawner.ourSide ? GameManager.instance.profile.gangsterDeck : enemyDesc.deck;
        return (cd == null || id >= CombatSpawner.gangstersNumber || id == -1) ? null : cd[id] as CardGangster;
    }

    #region Deads and fighters counters
    public bool IsDead(int side, int id)
    {
        return _isDeadPlace[side][id];
    }

    public void AddGangster(int side, int id)
    {
        _fighters[side] ++;
    }
    public void ReviveDead(int side, int id)
    {
        _isDeadPlace[side][id] = false;

        _fighters[side] ++;
    }

    public int GetFightersNumber(int side)
    {
        return _fighters[side];
    }

    /// <summary>
    /// Marks the slot dead, lowers the count and lets passives react; once IsFinished holds, the
    /// wave-ending coroutine starts.
    /// </summary>
    public void OnKillGangster(int side, int id)
    {
        SetDead(side, id);
        _fighters[side] --;

        _gui.OnKillGangsterVisual();

        _rules.actionsManager.InvokePassiveOnGangsterDeath(side, id);
        _gui.UpdateAbilityCointers(_rules.actionsManager.GetCounters());

        if (IsFinished())
            StartCoroutine(WaitFinishedCompletelyAndFinishWave());
    }

    /// <summary>
    /// Waits until the finder also sees one side empty, clears the target, sets Covered to false on
    /// our side and waits for actors. A victory shows the result, then sends OnWin on the last wave
    /// or prepares the next one. A defeat stops auto combat and offers a revive.
    /// </summary>
    IEnumerator WaitFinishedCompletelyAndFinishWave()
    {
        while(!IsFinishedCompletely())
            yield return new WaitForEndOfFrame();

        _rules.selector.Target = null;
        _rules.post.MessageToSetGangsterParams("Covered", CombatSpawner.ourSide, false);
        _waitActors = true;
        while(_waitActors)
            yield return new WaitForEndOfFrame();

        Bot.SimpleReaction("FinishWave", _rules.post);

        Tutorial.FinishFunctionIfExist("WaitEnemyTurn");

        if(WasVictory())
        {
            if (IsLastWave())
            {
                auto.Stop();// just for sure
                yield return new WaitForEndOfFrame();
            }
            _gui.OnResultVisual(WasVictory(), IsLastWave(), ref _timeTillFinishAnimation);
            if (IsLastWave())
                _rules.post.MessageToGangsters("OnWin");
            else
                PrepareNextWave();
        }
        else
        {
            auto.Stop();// just for sure
            yield return new WaitForEndOfFrame();
            _gui.OnAskReviveVisual(Revive, RefuseRevive, _rules.result.House != null ? _rules.result.House.data : null);

            if (_rules.result.House != null)
                Tutorial.ScrollBackToFunctionIfExist("LoadPrecombat");
            else
                Tutorial.ScrollBackToFunctionIfExist("LoadCombat");

            Bot.SimpleReaction("ChooseReviveOrNot", this);
        }
    }

    public void SetDead(int side, int id)
    {
        _isDeadPlace[side][id] = true;
    }
    #endregion

    #region Complition checkers
    public int reviveCount
    {
        get
        {
            return _reviveCount;
        }
    }
    public void OnCheckAllDead()
    {
        if(IsFinished())
        {
            // Activated first because Unity cannot start a coroutine on an inactive GameObject.
            gameObject.SetActiveRecursively(true);
            StartCoroutine(WaitFinishedCompletelyAndFinishWave());
        }
    }
    public bool IsFinishedCompletely()
    {
        return IsFinished() && (!_rules.finder.AreGangsters(CombatSpawner.enemySide, false)
                             || !_rules.finder.AreGangsters(CombatSpawner.ourSide,   false));
    }

    public bool WillBeFinished()
    {
        return  !_rules.finder.AreGangsters(CombatSpawner.enemySide, true)
             || !_rules.finder.AreGangsters(CombatSpawner.ourSide,   true);
    }

    public bool IsFinished()
    {
        // A side at zero or below is out, but nothing counts as finished while the spawner is
        // still spawning.
        return (_fighters[CombatSpawner.ourSide] <= 0 || _fighters[CombatSpawner.enemySide] <= 0) && !_rules.spawner.spawning;
    }

    public bool WasVictory()
    {
        // Only an enemy count of exactly zero is a win; a finished fight with enemies left is a
        // defeat.
        return _fighters[CombatSpawner.enemySide] == 0;
    }

    public bool WasForfeit()
    {
        return _wasForfeit;
    }
    #endregion

    public bool IsLoading()
    {
        // An inactive object or a running spawn both count as loading.
        return !gameObject.active || _rules.spawner.spawning;
    }

    public bool WaitsRunners()
    {
        return _waitRunners;
    }
    public bool WaitsActors()
    {
        return _waitActors;
    }

    public void RemoveDeadPlaces(int side)
    {
        // Clears the flags without changing the fighter count.
        for (int i = 0; i < CombatSpawner.gangstersNumber; i++)
            _isDeadPlace[side][i] = false;
    }
}
