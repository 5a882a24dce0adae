/*
 * Drives the player's order-giving on the combat bar: a selected gangster (Target) and a mode
 * (SelectorState) decide what a tap on another gangster does. OnAwake must run first; it stores
 * the GUI and rules, binds the bar buttons to this class and creates the CombatAdviser. Taps
 * arrive through OnSelectTarget, which selects or deselects an own free gangster, opens info for
 * an enemy, or, in ATTACK, SUPPORT or ACTION mode, turns the tap into an order or an ability
 * target. Each change to Target or State messages the gangsters and refreshes the buttons.
 * Abilities clear a gangster's order and restore it once the gangster is free again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;

public class Selector : MonoBehaviour
{
    Gangster _target = null;
    CombatRules _rules = null;
    public CombatAdviser adviser = null;
    CombatGUI _gui = null;
    SelectorState _selectorType = SelectorState.NONE;
    /// <summary>
    /// Set true by every order given through SetGangsterOrder; nothing in this class sets it back
    /// to false.
    /// </summary>
    public bool wasAction = false;

    public Gangster Target
    {
        get
        {
            return _target;
        }

        // The old target loses its outline and the opposite side is told to take off its potential
        // damage before the switch; setting null also drops the mode back to NONE.
        set
        {
            if (_target && _target) {
                _rules.post.MessageToSelfVisual("OnOutline", _target, false);
                _rules.post.MessageToGangsters("OnTakeOffPotentialDamage", 1 - _target.SceneSide, new object[] { _target.SceneId, true});
            }

            _target = value;

            if (_target) {
                _rules.post.MessageToSelfVisual("OnOutline", _target, true);
            } else {
                _selectorType = SelectorState.NONE;
            }

            _rules.post.MessageToGangsters("OnSelecterModeChanged");
            UpdateButtons();
        }
    }

    ActiveAction TargetAction {
        get {
            // Looked up on each access rather than cached, so it always follows the current
            // Target.
            return _rules.actionsManager.FindActiveGangsterAction(_target);
        }
    }

    SelectorState State
    {
        get { return _selectorType; }
        set
        {
            _selectorType = value;
            _rules.post.MessageToGangsters("OnSelecterModeChanged");
            UpdateButtons();
        }
    }

    void UpdateButtons() {
        adviser.HideAdvice();
        // Action buttons show only when it is our side's turn or the match is multiplayer, and
        // auto-combat is off.
        bool showActionButtons = (_rules.combat.side == CombatSpawner.ourSide || _rules.combat.multiplayer) && !_rules.combat.auto.IsActive();
        _gui.bar.ShowGangsterButtons(_target != null, showActionButtons);
        if (_target != null && showActionButtons) {
            _gui.bar.UpdateGangsterButtons(_target, TargetAction, _selectorType, adviser.GetBlockedButtondForGangster(_target));
        }
        // The && short-circuits, so TargetAction is read only in ACTION mode; dead icons show only
        // when that action targets a dead ally.
        ShowDeadIcons(State == SelectorState.ACTION && TargetAction.target.ToDeadAlly());
    }

    /// <summary>
    /// Must run before any tap or property set, since UpdateButtons uses adviser and _gui and the
    /// Target setter uses _rules.
    /// </summary>
    public void OnAwake(CombatGUI gui, CombatRules rules)
    {
        _gui = gui;
        _rules = rules;

        _gui.bar.buttonCover.SetAction(OnCoverSelected);
        _gui.bar.buttonAttack.SetAction(OnAttack);
        _gui.bar.buttonSupport.SetAction(OnSupport);

        _gui.bar.buttonInfo.SetAction(OnInfo);
        _gui.bar.buttonClose.SetAction(Cancel);
        _gui.bar.actionAblity = OnAbility;

        _gui.bar.SetGuisAction(OnSelectTarget);
        adviser = gameObject.AddComponent<CombatAdviser>();
        adviser.OnAwake(_gui, _rules.finder);
    }

    /// <summary>
    /// With nothing selected any gangster may be picked; with a selection, an adviser onlyId other
    /// than -1 restricts picks to that slot, and then the current mode decides.
    /// </summary>
    public bool CanBeSelected(Gangster g) {
        if (Target == null) {
            return true;
        }

        if (adviser.onlyId != -1 && g.SceneId != adviser.onlyId) {
            return false;
        }

        switch (_selectorType)
        {
            case SelectorState.ATTACK:  return CanSelectAsTargetEnemy(g);
            case SelectorState.ACTION:  return CanSelectAsActionTarget(g);
            case SelectorState.SUPPORT: return CanBeSupportedByTarget(g);
            case SelectorState.NONE:    return true;
            default:                    return false;
        }
    }

    bool CanSelectAsTarget(Gangster g) {
        return g && g.Health > 0;
    }

    bool CanSelectAsTargetEnemy(Gangster g) {
        // A Target with Counters above zero cannot be given an enemy to attack.
        return CanSelectAsTarget(g) && g.SceneSide != Target.SceneSide && !(Target.Counters > 0);
    }

    /// <summary>
    /// The supported gangster must be a living ally other than Target that supports no one, and
    /// Target must have no supporters of its own.
    /// </summary>
    bool CanBeSupportedByTarget(Gangster g) {
        return CanSelectAsTarget(g) &&
        g.SceneSide == Target.SceneSide && g.SceneId != Target.SceneId &&
        g.SupportId == -1 && Target.GetSupportersNumber() == 0;
    }

    /// <summary>
    /// g's side is checked against the action's target kind: Target's own side for ToAlly, the
    /// other side for ToOpponent.
    /// </summary>
    bool CanSelectAsActionTarget(Gangster g) {
        return CanSelectAsTarget(g) &&
        ((g.SceneSide == Target.SceneSide && TargetAction.target.ToAlly()) || (g.SceneSide == 1 - Target.SceneSide && TargetAction.target.ToOpponent()));
    }

    public string DebugCombatState() {
        return " " + _rules.combat.IsFinished() + " || " + _rules.combat.IsLoading() + " || " + _rules.combat.WaitsRunners();
    }

    /// <summary>
    /// Every order goes through here, so wasAction is set and the combat is told through MakeOrder
    /// right after the gangster's order changes.
    /// </summary>
    private void SetGangsterOrder(int opponentId, bool covered, int supportId) {
        wasAction = true;
        Target.SetOrder(opponentId, covered, supportId);
        _rules.combat.MakeOrder();
    }

    bool DoesTargetHaveOrder()
    {
        // A gangster has an order if it has an opponent, a support target or cover.
        return Target.OpponentId != -1 || Target.SupportId != -1 || Target.Covered;
    }

    public void OnSelectTarget(int side, int id)
    {
        AudioManager.Play("SoundGenericButtonTap");
        // No gangster in the slot is treated as a tap on a dead slot, which only has an effect in
        // ACTION mode.
        Gangster g = _rules.finder.GetGangster(side, id);

        if (g) {
            OnSelectTarget(g);
        } else {
            OnSelectDeadTarget(id);
        }
    }

    void OnSelectDeadTarget(int index)
    {
        if (State == SelectorState.ACTION)
        {
            TargetAction.target.deadSceneId = index;
            ApplyAbility(true);
        }
    }

    public void OnSelectTarget(Gangster g)
    {
        // Taps are ignored while the combat is ending, loading or waiting for runners.
        if (_rules.combat.WillBeFinished() || _rules.combat.IsLoading()) {
            return;
        }

        if (_rules.combat.WaitsRunners()) {
            return;
        }

        if (!CanBeSelected(g)) {
            return;
        }

        switch (_selectorType)
        {
            case SelectorState.NONE:
                // In NONE mode a tap on a living enemy opens its info; a tap on an own free
                // gangster toggles selection, so tapping the selected one again deselects it.
                if (CanSelectAsTarget(g) && _rules.combat.side != g.SceneSide) {
                    ShowGangsterInfo(g);
                } else if (CanSelectAsTarget(g) && _rules.combat.side == g.SceneSide && g.IsFree()) {
                    if (Target == g) {
                        Target = null;
                    } else {
                        Target = g;
                        Tutorial.FinishFunctionIfExist("ShowTip");
                        adviser.ShowActionAdvice(g);
                    }
                }

                break;

            case SelectorState.ATTACK:
                if (Target != null)
                {
                    SetGangsterOrder(g.SceneId, false, -1);
                    Target = null;
                    Tutorial.FinishFunctionIfExist("ShowTip");
                }
                break;

            case SelectorState.ACTION:
                if (Target != null)
                {
                    // The tapped gangster is fetched again by side and slot and stored as the
                    // action's g2 before the confirmation popup.
                    TargetAction.target.g2 = _rules.finder.GetGangster(g.SceneSide, g.SceneId);
                    ApplyAbility(true);
                }
                break;

            case SelectorState.SUPPORT:
                if (Target != null)
                {
                    SetGangsterOrder(-1, false, g.SceneId);
                    Target = null;
                    Tutorial.FinishFunctionIfExist("ShowTip");
                }
                break;
        }
    }

    public void OnCoverSelected()
    {
        // Toggles cover: an uncovered Target goes into cover and a covered one comes out, with any
        // opponent or support order dropped either way.
        SetGangsterOrder(-1, !Target.Covered, -1);
        Target = null;
        Tutorial.FinishFunctionIfExist("ShowTip");
    }

    public void OnAttack()
    {
        // Acts as a toggle: without an opponent, orders are cleared and ATTACK mode starts with
        // potential damage shown; with one, the orders are only cleared.
        if (Target.OpponentId == -1) {
            CancelGangsterOrders();
            Target.OnMakePotentialDamage(true);
            State = SelectorState.ATTACK;
            adviser.ShowAttackAdvice(Target);
            Tutorial.FinishFunctionIfExist("ShowTip");
            Tutorial.FinishFunctionIfExist("ShowTipWhileWaitTapAttackButton");
        } else {
            CancelGangsterOrders();
        }
    }

    void CancelGangsterOrders()
    {
        // Clearing goes through SetGangsterOrder, so it also counts as an action and notifies the
        // combat.
        SetGangsterOrder(-1, false, -1);
        UpdateButtons();
    }

    public void CancelAllGangstersOrders() {
        // Applies to every gangster, not only Target, and leaves the selection as it is.
        _rules.post.MessageToGangsters("CancelOrder");
        _rules.combat.MakeOrder();
    }


    public void OnSupport()
    {
        if (Target.SupportId == -1) {
            CancelGangsterOrders();
            State = SelectorState.SUPPORT;
            adviser.ShowSupportAdvice(Target);
            Tutorial.FinishFunctionIfExist("ShowTip");
            Tutorial.FinishFunctionIfExist("ShowTipWhileWaitTapSupportButton");
        } else {
            CancelGangsterOrders();
        }
    }

    public void OnAbility()
    {
        ActiveAction action = TargetAction;

        // An ability tied to a buff type is blocked with a popup while that buff still has turns
        // left on Target's side; for T = 2 the wait message shows 2.
        if (action.buffType != string.Empty) {
            int T = _rules.actionsManager.GetTurnsTillFinish(Target.SceneSide, action.buffType);
            if (T > 0) {
                WindowManager.instance.ShowSimplePopup().Init(String.Empty, Strings.GetStringFormat("IDS_TEXTS_COMBAT_WAIT_TO_ACTIVATE_ABILITY", T), Strings.GetString("IDS_TEXTS_OK"), null);
                return;
            }
        }

        // Abilities that need a target switch to ACTION mode and return early, so the ShowTip step
        // is finished here only for abilities applied at once.
        if (action.target.NeedsTarget())
        {
            State = SelectorState.ACTION;
            adviser.ShowAbilityAdvice(action);
            return;
        }
        else {
            ApplyAbility(true);
        }

        Tutorial.FinishFunctionIfExist("ShowTip");
    }

    public void ApplyAbility(bool withPopup)
    {
        ActiveAction action = TargetAction;

        // With a popup, the ability runs only when its button is pressed; the action is captured
        // before the popup opens.
        if (withPopup) {
            CardGangster CardGangster = _rules.combat.GetCardGangsterFromDeck(Target);
            PopupSimple popup = WindowManager.instance.ShowSimplePopup();
            popup.Init(Strings.GetString(action.visibleName),
                Strings.GetStringFormat("IDS_TEXTS_COMBAT_ABILITY_DESCRIPTION_MSG", CardGangster.GetAbilityActiveDescription(), action.cooldownTurns),
                Strings.GetString("IDS_TEXTS_COMBAT_ABILITY_DESCRIPTION_BTN"), () => { ApplyAbility(action); return; });
            popup.InitCloseButton(null);
        } else {
            ApplyAbility(action);
        }
    }

    void ApplyAbility(ActiveAction action) {
        // The current order and supporters are saved before the order is cleared for the ability,
        // so WaitAndRestoreOldOrders can put them back.
        OldOrder oldOrder = new OldOrder();
        oldOrder.opponentId = Target.OpponentId;
        oldOrder.covered = Target.Covered;
        oldOrder.supportId = Target.SupportId;

        oldOrder.supporters.Clear();
        Target.post.MessageToSupporters("OnLooksAll", Target, oldOrder.supporters);

        SetGangsterOrder(-1, false, -1);

        Target.post.MessageToSelfVisual("OnAbilityAiming", Target, true);
        action.Apply();

        // Target is handed to the coroutine before it is cleared on the next line, so the restore
        // still knows which gangster to wait for.
        StartCoroutine(WaitAndRestoreOldOrders(Target, oldOrder));
        Target = null;
    }

    public IEnumerator WaitAndRestoreOldOrders(Gangster g, OldOrder oldOrder)
    {
        // Polls once per frame until the gangster is free again after its ability.
        while (!g.IsFree()) {
            yield return new WaitForEndOfFrame();
        }

        g.post.MessageToSelfVisual("OnAbilityAiming", g, false);
        foreach (Gangster gangster in oldOrder.supporters) {
            gangster.SupportId = g.SceneId;
        }
        // An old opponent or support id is kept only if that gangster still exists with health
        // above zero, otherwise -1 is used; an old id of -1 maps to null and stays -1. Cover is
        // restored unchanged.
        g.SetOrder(g.finder.GetGangster(1 - g.SceneSide, oldOrder.opponentId) && g.finder.GetGangster(1 - g.SceneSide, oldOrder.opponentId).Health > 0 ? oldOrder.opponentId : -1,
            oldOrder.covered,
            g.finder.GetGangster(g.SceneSide, oldOrder.supportId) && g.finder.GetGangster(g.SceneSide, oldOrder.supportId).Health > 0 ? oldOrder.supportId : -1
        );
        _rules.combat.MakeOrder();
        _gui.UpdateAbilityCointers(_rules.actionsManager.GetCounters());
    }

    public void OnInfo()
    {
        ShowGangsterInfo(_target);
        Tutorial.FinishFunctionIfExist("ShowTip");
    }

    void ShowGangsterInfo(Gangster gangster)
    {
        CardGangster cardGangster = _rules.combat.GetCardGangsterFromDeck(gangster);
        PopupGangsterInfoBig w = WindowManager.instance.ShowWindow<PopupGangsterInfoBig>("PopupGangsterInfoBig");
        if (cardGangster != null) w.SetData(cardGangster, false, false);
    }

    /// <summary>
    /// Dead slots on the acting side are hidden unless show is true, and enabled when shown.
    /// </summary>
    void ShowDeadIcons(bool show)
    {
        List<int> dead_ids = _rules.finder.FindDeadIds(_rules.combat);
        for (int i = 0; i < dead_ids.Count; ++i)
        {
            _gui.bar.gangsterGuis[_rules.combat.side][dead_ids[i]].Hide(!show);
            if (show) {
                _gui.bar.gangsterGuis[_rules.combat.side][dead_ids[i]].SetEnable(true);
            }
        }
    }

    public bool UndoOrder()
    {
        // Clears Target's order but keeps it selected and returns to NONE mode; returns false if
        // nothing is selected.
        if (!Target)
        {
            return false;
        }

        SetGangsterOrder(-1, false, -1);

        State = SelectorState.NONE;

        return true;
    }

    public bool CancelOrders()
    {
        // Like UndoOrder, but also deselects, which the Target setter turns into NONE mode.
        if (!Target)
        {
            return false;
        }

        SetGangsterOrder(-1, false, -1);

        Target = null;

        return true;
    }

    void OnCancel(ref POINTER_INFO ptr)
    {
        // Only a TAP pointer event cancels; other event kinds are ignored.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            Cancel();
        }
    }

    void Cancel()
    {
    	Target = null;
    	Tutorial.FinishFunctionIfExist("ShowTip");
    }
}
