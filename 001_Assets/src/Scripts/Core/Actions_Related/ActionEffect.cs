/*
 * Describes one visible and timed effect of an action, loaded from a table row: which reflex
 * animations the actor and target play, which effects and sound are shown, and how many turns each
 * sub-effect lasts. StartNextSubEffect arms a turn counter, IsSubEffectFinished counts it down
 * once per call and re-arms it when it runs out, and Clear stops the counting. ShowVisuals and
 * PlayReflexes send their work as messages through the actor's post. The target reflex runs as a
 * coroutine on the actor, so it can wait until the actor's reflex delay is known.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[Serializable]
public class ActionEffect : IFillableFromTable
{
    /// <summary>
    /// These defaults hold only until FillFromTable overwrites every one of these fields from the
    /// row.
    /// </summary>
    public string targetReflex = "Stun";
    public string actorReflex = "taunt";
    public string actorReflexSound = string.Empty;
    public string targetVisual = string.Empty;
    public string targetAdditionalVisual = string.Empty;
    public string actorVisual = string.Empty;
    public string weaponName = string.Empty;
    public int turns = 1;
	
	/// <summary>
	/// Zero means no sub-effect is counting, and IsSubEffectFinished then returns false without
	/// changing anything.
	/// </summary>
	public int turnsTillFinish = 0;
    /// <summary>
    /// Seconds the target effect is held back when an actor effect is also shown on a side-wide
    /// action.
    /// </summary>
    float _targetDelay = 0.5f;
    public float currentAnimationDelay = 0f;

    bool IFillableFromTable.FillFromTable(Table table)
    {
        actorReflex = table.GetValue("Actor reflex");
        actorReflexSound = table.GetValue("Actor reflex sound");
        targetReflex = table.GetValue("Target reflex");
        targetVisual = table.GetValue("Target effect");
        targetAdditionalVisual = table.GetValue("Target additional effect");
        actorVisual = table.GetValue("Actor effect");
        // The cast truncates the float column, so a value of 2.9 gives 2 turns.
        turns = (int)table.GetFloatValue("Effect delay");
        weaponName = table.GetValue("Weapon");
        return true;
    }
	
	/// <summary>
	/// Counts one turn per call. With turns = 2, StartNextSubEffect sets 2; the first call leaves 1
	/// and returns false, and the second reaches 0, re-arms to 2 and returns true.
	/// </summary>
	public bool IsSubEffectFinished()
	{
        if(turnsTillFinish > 0)
        {

            turnsTillFinish--;
            if (turnsTillFinish <= 0)
            {
                StartNextSubEffect();
                return true;
            }
        }
		return false;
	}

    public bool FunctionIsCalledByShot()
    {
        return weaponName != "Empty" && AnimationModelController.IsShootAnimation(actorReflex);
    }

    public void StartNextSubEffect()
    {
        turnsTillFinish = turns;
    }

    public void Clear()
    {
        turnsTillFinish = 0;
    }

    public void ShowVisuals(ActionTarget p, int subeffectCounter)
    {
		if(subeffectCounter == 0)
        {
            if (targetVisual != string.Empty)
            {
                EffectInfo eInfo = new EffectInfo(-1f, targetVisual, string.Empty);
                // Side-wide actions that also show an actor effect send the target effect to the
                // other side's visuals after _targetDelay. Otherwise the effect goes straight to
                // the action's visuals.
                if (actorVisual != string.Empty && p.side != -1)
                {
                    p.g1.post.WaitAndMessageToOtherVisuals(_targetDelay, "OnShowEffect", p.side, p.g1, eInfo);
                }
                else
                {
                    p.g1.post.MessageToActionVisuals("OnShowEffect", p, eInfo);
                }
            }
			if(actorVisual != string.Empty || actorReflexSound != string.Empty)
			{
				EffectInfo eInfo = new EffectInfo(-1f, actorVisual, actorReflexSound);
				// Grenade effects go to the weapon's visual instead of the gangster's visual.
				if(weaponName == "WeaponGrenade")
				{
					p.g1.post.MessageToWeaponVisual("OnShowEffect", p.g1.SceneSide, p.g1.SceneId, eInfo);
				}
				else
				{
					p.g1.post.MessageToVisual("OnShowEffect", p.g1.SceneSide, p.g1.SceneId, eInfo);
				}
			}
		}
		else
        {
            // Sub-effects after the first show only the additional target effect.
            if (targetAdditionalVisual != string.Empty)
            {
                EffectInfo eInfo = new EffectInfo(-1f, targetAdditionalVisual, string.Empty);
                p.g1.post.MessageToActionVisuals("OnShowEffect", p, eInfo);
            }
        }
    }
	
    public void PlayReflexes(ActionTarget p)
    {
		ReflexInfo actoReflexInfo = new ReflexInfo();
        if(actorReflex != string.Empty)
        {
            // A reflex name containing "weapon" is made weapon-specific by putting the actor's
            // weapon animation name in its place.
            actoReflexInfo.animationName = actorReflex.Contains("weapon") ? actorReflex.Replace("weapon", p.g1.weapon.animationName) : actorReflex;
            actoReflexInfo.weaponName = weaponName;
            p.g1.post.MessageToVisual("PrepareReflex", p.g1, actoReflexInfo);
            p.g1.post.MessageToGangster("OnReflex", p.g1, p);
            currentAnimationDelay = actoReflexInfo.delay;
        }
        else
            actoReflexInfo.delay = 0f;
		
		if(targetReflex != string.Empty)
            p.g1.StartCoroutine(this.PlayTargetReflex(actoReflexInfo, p));
    }

    IEnumerator PlayTargetReflex(ReflexInfo actoReflexInfo, ActionTarget p)
    {
        // A delay of -1f means the actor's delay is not known yet, so the coroutine checks again
        // each frame until it changes.
        while(actoReflexInfo.delay == -1f)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(actoReflexInfo.delay);
        ReflexInfo targetReflexInfo = new ReflexInfo(targetReflex, string.Empty);
        p.g1.post.MessageToActionVisuals("PrepareReflex", p, targetReflexInfo);
        p.g1.post.MessageToActionGangsters("OnReflex", p, p);
        // This overwrites the actor's delay stored by PlayReflexes, leaving the target reflex
        // delay as the current one.
        currentAnimationDelay = targetReflexInfo.delay;
    }
}
