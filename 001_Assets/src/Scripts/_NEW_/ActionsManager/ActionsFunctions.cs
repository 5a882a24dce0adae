/*
 * Holds the effect functions an action can run. Most are public methods that take a FunctionAction
 * and are reached by name through SendMessage, as ActionTarget.ApplyToNovice does with
 * action.function. Most of them read their numbers from p.values and send a message through the
 * CombatPost to the gangsters that p.target selects. Paired Finish methods send the reversing
 * message or clear the callback the start method installed. Amounts that differ per receiver are
 * passed as GetAmountDelegate lambdas, so each receiving gangster gets its own value.
 */
using UnityEngine;
using System;

public class ActionsFunctions : MonoBehaviour
{
    public CombatPost post;

    /// <summary>
    /// Sends a flat amount, values[0], with no source gangster attached.
    /// </summary>
    public void ExactDamage(FunctionAction p)
    {

        post.MessageToActionGangsters("OnTakeDamage", p.target, p.messageParams.Set(p.values[0]));
    }

    /// <summary>
    /// Scales the actor's damage: 40 damage with values[0] = 1.5 sends 60, with g1 as the source.
    /// </summary>
    public void ColoredMultipliedBaseDamage(FunctionAction p)
    {
        post.MessageToActionGangsters("OnTakeDamage", p.target, p.messageParams.Set(p.target.g1.damage * p.values[0], p.target.g1));
    }

    public void ColoredExactDamage(FunctionAction p)
    {
        post.MessageToActionGangsters("OnTakeDamage", p.target, p.messageParams.Set(p.values[0], p.target.g1));
    }

    public void ColoredContraDamage(FunctionAction p)
    {
        // Works out the amount for each victim: a victim with 30 damage against an actor with 40
        // damage, at values[0] = 0.5, takes (30 + 40) × 0.5 = 35.
        ActionMessageParams.GetAmountDelegate changeValue = (victim) => ((victim.damage + p.target.g1.damage) * p.values[0]);
        post.MessageToActionGangsters("OnTakeDamage", p.target, p.messageParams.Set(changeValue, p.target.g1));
    }
	
	public void ColoredExactPlusBaseDamage(FunctionAction p)
	{
		// The first sub-effect deals values[0]; each later one deals the actor's base damage.
		post.MessageToActionGangsters("OnTakeDamage", p.target, p.messageParams.Set((p.subeffectCounter == 0 ? p.values[0] : p.target.g1.damage), p.target.g1));
	}
	
	public void ColoredExactPlusExactDamage(FunctionAction p)
	{
		// The first sub-effect uses values[0] and later ones use values[2]; values[1] is not read
		// here.
		float target = (p.subeffectCounter == 0 ? p.values[0] : p.values[2]);
		post.MessageToActionGangsters("OnTakeDamage", p.target, p.messageParams.Set(target, p.target.g1));
	}

    public void SetShield(FunctionAction p)
    {
        post.MessageToActionGangsters("OnSetShield", p.target, p.messageParams.Set(p.values[0] / 100));
    }

    public void SetShieldFinish(FunctionAction p)
    {
        // Finishing sends a shield of 0. For the coloured variant the actor's colour is passed
        // along.
        post.MessageToActionGangsters("OnSetShield", p.target, p.messageParams.Set(0.0f));
    }

    public void SetColoredShield(FunctionAction p)
    {
        post.MessageToActionGangsters("OnSetShield", p.target, p.messageParams.Set(p.values[0] / 100, p.target.g1.color));
    }

    public void SetColoredShieldFinish(FunctionAction p)
    {
        post.MessageToActionGangsters("OnSetShield", p.target, p.messageParams.Set(0.0f, p.target.g1.color));
    }
	
	public void SetShieldWithDodge(FunctionAction p)
    {
        
		SetShield(p);
		// The shield is paired with a dodgeChance change, and the Finish method undoes both in the
		// same order.
		post.ChangeGangsterParam("dodgeChance", p, 1);
    }

    public void SetShieldWithDodgeFinish(FunctionAction p)
    {
        
		SetShieldFinish(p);
		post.ChangeGangsterParamFinish("dodgeChance", p, 1);
    }

    public void ChangeGoodTargetDamage(FunctionAction p)
    {
        post.MessageToActionGangsters("OnChangeGoodTargetDamage", p.target, p.messageParams.Set(p.values[0]));
    }

    public void ChangeGoodTargetDamageFinish(FunctionAction p)
    {
        // The reset value here is 1f rather than 0, unlike the shield resets.
        post.MessageToActionGangsters("OnChangeGoodTargetDamage", p.target, p.messageParams.Set(1f));
    }

    /// <summary>
    /// Each colour pair only passes a fixed id that ChangeDamageWithColor compares with
    /// victim.color.id.
    /// </summary>
    public void RedChangeDamage(FunctionAction p)
    {        
		ChangeDamageWithColor(p, "Red");
    }

    public void RedChangeDamageFinish(FunctionAction p)
    {        
		ChangeDamageWithColorFinish(p, "Red");
    }

    public void BlueChangeDamage(FunctionAction p)
    {        
		ChangeDamageWithColor(p, "Blue");
    }

    public void BlueChangeDamageFinish(FunctionAction p)
    {        
		ChangeDamageWithColorFinish(p, "Blue");
    }

    public void GreenChangeDamage(FunctionAction p)
    {        
		ChangeDamageWithColor(p, "Green");
    }

    public void GreenChangeDamageFinish(FunctionAction p)
    {        
		ChangeDamageWithColorFinish(p, "Green");
    }

    public void YellowChangeDamage(FunctionAction p)
    {        
		ChangeDamageWithColor(p, "Yellow");
    }

    public void YellowChangeDamageFinish(FunctionAction p)
    {        
		ChangeDamageWithColorFinish(p, "Yellow");
    }

    public void PurpleChangeDamage(FunctionAction p)
    {        
		ChangeDamageWithColor(p, "Purple");
    }

    public void PurpleChangeDamageFinish(FunctionAction p)
    {        
		ChangeDamageWithColorFinish(p, "Purple");
    }
	
	public void ChangeDamageWithColor(FunctionAction p, string colorId)
	{
		// Gangsters whose colour id matches get values[0]; all other gangsters get 0, so their
		// damage is unchanged.
		ActionMessageParams.GetAmountDelegate calcAmount = (victim) => (victim.color.id == colorId ? p.values[0] : (float)0);
        post.ChangeGangsterParam("Damage", p, calcAmount);
	}
	
	public void ChangeDamageWithColorFinish(FunctionAction p, string colorId)
	{
		// Sends −v·100/(v+100) to matching colours. For v = 25 that is −2500/125 = −20, and 1.25 ×
		// 0.8 = 1, so +25% followed by −20% returns to the starting value.
		ActionMessageParams.GetAmountDelegate calcAmount = (victim) => (victim.color.id == colorId ? (float)((-p.values[0]) * 100f / (p.values[0] + 100f)) : (float)0);
        post.ChangeGangsterParam("Damage", p, calcAmount);
	}

    public void LeaderDamage(FunctionAction p)
    {
        // Only side-wide actions apply the leader bonus. Single-target actions (side -1) do
        // nothing.
        if (p.target.side == -1)
            return;

		string leaderColor = p.target.g1.color.id;
        if(!string.IsNullOrEmpty(leaderColor))
        {
			// Allies sharing the actor's colour id get values[0]; if the actor has no colour id,
			// nothing is sent.
			ActionMessageParams.GetAmountDelegate calcAmount = (ally) => (ally.color.id == leaderColor ? p.values[0] : (float)0);
            post.ChangeGangsterParam("Damage", p, calcAmount);
        }
    }

    public void LeaderDamageFinish(FunctionAction p)
    {
        if (p.target.side == -1)
            return;

		string leaderColor = p.target.g1.color.id;
        if(!string.IsNullOrEmpty(leaderColor))
        {
			// Uses the same inverse amount as ChangeDamageWithColorFinish, limited to the leader's
			// colour.
			ActionMessageParams.GetAmountDelegate calcAmount = (ally) => (ally.color.id == leaderColor ? (float)((-p.values[0]) * 100f / (p.values[0] + 100f)) : (float)0);
			post.ChangeGangsterParam("Damage", p, calcAmount);
        }
    }

    public void ChangeDamage(FunctionAction p)
    {
        post.ChangeGangsterParam("Damage", p);
    }
    public void ChangeDamageFinish(FunctionAction p)
    {
        post.ChangeGangsterParamFinish("Damage", p);
    }

    public void ChangeAccuracy(FunctionAction p)
    {
        post.ChangeGangsterParam("accuracy", p);
    }

    public void ChangeAccuracyFinish(FunctionAction p)
    {
        post.ChangeGangsterParamFinish("accuracy", p);
    }
	
	public void ChangeAccuracyWithDamage(FunctionAction p)
	{		
		post.MessageToActionGangsters("OnTakeDamage", p.target, p.messageParams.Set(p.values[1], p.target.g1.color));
		post.ChangeGangsterParam("accuracy", p);
	}
	
	public void ChangeAccuracyWithDamageFinish(FunctionAction p)
	{		
		post.ChangeGangsterParamFinish("accuracy", p);
	}

    public void ChangeCritical(FunctionAction p)
    {
        // Sets criticalHitChance outright rather than adding to it, and the Finish method sets it
        // back to 0.
        post.MessageToSetActionGangsterParams("criticalHitChance", p.target, p.values[0]);
    }

    public void ChangeCriticalFinish(FunctionAction p)
    {
        post.MessageToSetActionGangsterParams("criticalHitChance", p.target, 0);
    }

    public void ChangeDodge(FunctionAction p)
    {
        post.ChangeGangsterParam("dodgeChance", p);
    }

    public void ChangeDodgeFinish(FunctionAction p)
    {
        post.ChangeGangsterParamFinish("dodgeChance", p);
    }

    public void ChangeReviveChance(FunctionAction p)
    {
        // values[0] is the revive chance and values[1] is the health sent with OnSetReviveHealth.
        post.MessageToSetActionGangsterParams("reviveChance", p.target, p.values[0]);
        post.MessageToActionGangsters("OnSetReviveHealth", p.target, p.values[1]);
    }

    public void ChangeReviveChanceFinish(FunctionAction p)
    {
        post.MessageToSetActionGangsterParams("reviveChance", p.target, 0);
        post.MessageToActionGangsters("OnSetReviveHealth", p.target, 0);
    }

    public void ChangeCooldown(FunctionAction p)
    {
        // Changes the active action's cooldown, then resets the target abilities' counters with
        // the flag set to true.
        post.ChangeActiveActionParam("cooldownTurns", p);
        post.MessageToActionAbilities("OnResetAbilityCounter", p.target, true, p.actionsManager, null);
    }

    public void ChangeCooldownFinish(FunctionAction p)
    {
        post.ChangeActiveActionParamFinish("cooldownTurns", p);
    }

    public void ChangeMaxHealth(FunctionAction p)
    {
        post.ChangeGangsterParam("maxHealth", p);
        // When the profile's combatSaved is true, only maxHealth changes and current Health is
        // left as it is.
        if (!GameManager.instance.profile.combatSaved)
            post.ChangeGangsterParam("Health", p);
    }
	
	public void ColoredRestoreHP(FunctionAction p)
	{
		// Heals only victims whose clothColor matches the actor's. With an actor maxHealth of 200
		// and values[0] = 10, each gets 20; everyone else gets 0.
		ActionMessageParams.GetAmountDelegate calcAmount = (victim) => (victim.color.clothColor == p.target.g1.color.clothColor ? p.target.g1.maxHealth * p.values[0] / 100f : (float)0);
		post.MessageToActionGangsters("OnTakeHealth", p.target, p.messageParams.Set(calcAmount, p.target.g1.color));
	}

    public void RestoreAllHP(FunctionAction p)
    {
        // Uses CombatSpawner.maxValue as the heal amount.
        RestoreExactHP(p, CombatSpawner.maxValue);
    }

    public void RestoreExactHP(FunctionAction p)
    {
        RestoreExactHP(p, p.values[0]);
    }
	
	public void RestoreHP(FunctionAction p)
	{
		// Heals a percentage of the actor's maxHealth, not the target's: 300 × 20 / 100 = 60. The
		// first sub-effect uses values[0] and later ones use values[1].
		RestoreExactHP(p, p.target.g1.maxHealth * (p.subeffectCounter == 0 ? p.values[0] : p.values[1]) / 100f);
	}
	
	void RestoreExactHP(FunctionAction p, float restoredHP)
	{
		post.MessageToActionGangsters("OnTakeHealth", p.target, p.messageParams.Set(restoredHP, p.target.g1.color));
	}

    public void ResetTurnCounter(FunctionAction p)
    {
        post.MessageToActionGangsters("OnResetTurnCounter", p.target, null);
    }
    public void ReduceTurnCounter(FunctionAction p)
    {
        post.MessageToActionGangsters("OnReduceTurnCounter", p.target, (int)p.values[0]);
        // Needs a single target in g2, because its SceneId is read; the Finish method sends -1 in
        // its place.
        post.MessageToGangster("OnSetAbilityReduceTurnCounter", p.target.g1, p.target.g2.SceneId);
    }
    public void ReduceTurnCounterFinish(FunctionAction p)
    {
        post.MessageToGangster("OnSetAbilityReduceTurnCounter", p.target.g1, -1);
    }

    public void ResetAbilityCounter(FunctionAction p)
    {
        // The flag passed is true only when the action is not passive.
        post.MessageToActionAbilities("OnResetAbilityCounter", p.target, p.IsPassive() == false, p.actionsManager, null);
    }

    public void PassiveReduceAbilityCounter(FunctionAction p)
    {
        post.MessageToActionAbilities("OnReduceAbilityCounter", p.target, true, p.actionsManager, p.values[0]);
    }

    public void PassiveReduceAbilityCounterFinish(FunctionAction p)
    {
        // Sends the negated amount so it cancels the values[0] sent by the start method.
        post.MessageToActionAbilities("OnReduceAbilityCounter", p.target, true, p.actionsManager, -p.values[0]);
    }

    public void PassiveRestoreOnKill(FunctionAction p)
    {
        Action<Gangster> restore = (damager) =>
        {
            Gangster realDamager = damager;
            // Finds the damager's current opponent on the other side through OpponentId.
            Gangster checkingGang = realDamager.finder.GetGangster(1 - realDamager.SceneSide, realDamager.OpponentId);
            if (checkingGang != null)
            {
                float damageDone = checkingGang.color.potentialDamages[realDamager.SceneId];
                // Heals only when that opponent has exactly one potential damage entry and the
                // damager's entry is enough to cover its remaining Health. With damageDone = 120
                // and values[0] = 50, the heal is 60.
                if (checkingGang.color.potentialDamages.Count == 1 && damageDone >= checkingGang.Health)
                {
                    post.MessageToActionGangsters("OnTakeHealth", p.target, p.messageParams.Set(damageDone * p.values[0] / 100f));
                }
            }
        };
        // Assigning replaces any earlier onMakeDamageAction on the actor, and the Finish method
        // sets it to null.
        p.target.g1.onMakeDamageAction = restore;
    }

    public void PassiveRestoreOnKillFinish(FunctionAction p)
    {
        p.target.g1.onMakeDamageAction = null;
    }

    public void ChangeColorCoefs(FunctionAction p)
    {
        post.MessageToActionGangsters("OnChangeColorCoefs", p.target, p.values[0]);
    }

    public void ChangeColorCoefsFinish(FunctionAction p)
    {
        post.MessageToActionGangsters("OnResetColorCoefs", p.target, null);
    }

    public void ChangeTeamColor(FunctionAction p)
    {
        // Every target gangster is sent the actor's colorName, and both this Finish and
        // ChangeColorCoefsFinish send OnResetColorCoefs.
        post.MessageToActionGangsters("OnChangeColor", p.target, p.target.g1.colorName);
    }
    public void ChangeTeamColorFinish(FunctionAction p)
    {
        post.MessageToActionGangsters("OnResetColorCoefs", p.target, null);
    }

    public void IgnoreCover(FunctionAction p)
    {
        post.MessageToActionGangsters("OnIgnoreCover", p.target, true);
    }
    public void IgnoreCoverFinish(FunctionAction p)
    {
        post.MessageToActionGangsters("OnIgnoreCover", p.target, false);
    }

    public void AttackSupportBuff(FunctionAction p)
    {
        // The percentage becomes a fraction, so 25 gives 0.25; the Finish method sends 0.
        post.MessageToActionGangsters("OnAttackSupportBuff", p.target, p.values[0] / 100f);
    }
    public void AttackSupportBuffFinish(FunctionAction p)
    {
        post.MessageToActionGangsters("OnAttackSupportBuff", p.target, 0);
    }

    public void DefenceBuff(FunctionAction p)
    {
        post.MessageToActionGangsters("OnDefenceBuff", p.target, p.values[0] / 100f);
    }
    public void DefenceBuffFinish(FunctionAction p)
    {
        post.MessageToActionGangsters("OnDefenceBuff", p.target, 0);
    }
    public void ResurrectAlly(FunctionAction p)
    {
        CombatRules cr = (CombatRules)FindObjectOfType(typeof(CombatRules));
        // Spawns the deck card for the dead ally's slot on the actor's side. This relies on
        // deadSceneId, which DetermineSideAndG2 keeps only for "dead ally" targets.
        cr.spawner.SpawnGangster(cr.combat.GetCardGangsterFromDeck(p.target.g1.SceneSide, p.target.deadSceneId), p.target.g1.SceneSide, p.target.deadSceneId);
		// Looks up the newly spawned gangster in the same slot and passes it to MeatNovice.
		cr.spawner.MeatNovice(p.target.g1.finder.GetGangster(p.target.g1.SceneSide, p.target.deadSceneId), false);
    }

    public void RiposteDamage(FunctionAction p)
    {
        Action<Gangster> restore = (damager) =>
        {
            Gangster realDamager = damager;
            Gangster checkingGang = realDamager.finder.GetGangster(1 - realDamager.SceneSide, realDamager.OpponentId);

            float colBoostDmg = 0f;
            // Computes the damage the attacker would deal to its opponent, taking colours,
            // supporters and cover into account.
            float realDamage = checkingGang.color.CalcDamage(realDamager.damage, realDamager.color, realDamager.GetSupportersDamageIncrease(), checkingGang.GetSupportersDamageReduse(), checkingGang.Covered, out colBoostDmg);

            // Sends values[0] times that damage back to the attacker itself.
            post.MessageToGangster("OnTakeDamage", realDamager, p.messageParams.Set(realDamage * p.values[0]));
        };
        // Unlike PassiveRestoreOnKill, the callback is set through a parameter message on every
        // target gangster, not only the actor.
        post.MessageToSetActionGangsterParams("onMakeDamageAction", p.target, restore);
    }
    public void RiposteDamageFinish(FunctionAction p)
    {
        post.MessageToSetActionGangsterParams("onMakeDamageAction", p.target, null);
    }

    public void NoCovering(FunctionAction p)
    {
        post.MessageToSetActionGangsterParams("Covered", p.target, false);
        post.MessageToActionGangsters("OnNoCovering", p.target, true);
    }

    public void NoCoveringFinish(FunctionAction p)
    {

        post.MessageToActionGangsters("OnNoCovering", p.target, false);
    }
	
	public void ExecuteDamage(FunctionAction p)
	{
		// Copies the actor at call time, so the delegate uses this gangster even if p.target.g1
		// changes later.
		Gangster g1Copy = p.target.g1;
		ActionMessageParams.GetAmountDelegate chooseDamage = (victim) => 
		{
			// values holds (multiplier, health percent) pairs from index 1 onward, with a fallback
			// multiplier last; values[0] is not read here.
			float target = p.values[p.values.Length-1] * g1Copy.damage;
			for (int i = 0; i < p.values.Length / 2 - 1 ; i++)
			{
				float hpPercent = p.values[i*2+2];
				float healthProc = hpPercent * victim.maxHealth / 100f;
				float multDamage = p.values[i*2+1] * g1Copy.damage;
				// The first pair whose threshold the victim's Health reaches wins. For values [x,
				// 3, 50, 2, 25, 1], a victim with 80 of 200 HP fails 50% (100) but passes 25%
				// (50), so it takes 2 × damage.
				if(victim.Health >= healthProc)
				{
					target = multDamage;
					break;
				}
			}
			
			return target;
		};
		post.MessageToActionGangsters("OnTakeDamage", p.target, p.messageParams.Set(chooseDamage));
	}
	
	public void PassiveColorDamageBuff(FunctionAction p)
	{
		string colorId = p.target.g1.color.id;
        // Matching colours get values[0]/100, and every other victim is sent its own current
        // supportDamageIncrease.
        ActionMessageParams.GetAmountDelegate calcAmount = (victim) => (victim.color.id == colorId ? 
			p.values[0] / 100 : 
			victim.color.supportDamageIncrease);
		post.MessageToActionGangsters("OnColorDamageBuff", p.target, p.messageParams.Set(calcAmount));
	}
	
	public void PassiveColorDamageBuffFinish(FunctionAction p)
	{
		string colorId = p.target.g1.color.id;
        // Matching colours go back to the shared GangsterColor.gangsterDamageIncrease.
        ActionMessageParams.GetAmountDelegate calcAmount = (victim) => (victim.color.id == colorId ? 
			GangsterColor.gangsterDamageIncrease : 
			victim.color.supportDamageIncrease);
		post.MessageToActionGangsters("OnColorDamageBuff", p.target, p.messageParams.Set(calcAmount));
	}
	
	public void PassiveColorDefenceBuff(FunctionAction p)
	{
		string colorId = p.target.g1.color.id;
        ActionMessageParams.GetAmountDelegate calcAmount = (victim) => (victim.color.id == colorId ? 
			p.values[0] / 100 : 
			victim.color.supportDamageReduce);
		post.MessageToActionGangsters("OnColorDefenceBuff", p.target, p.messageParams.Set(calcAmount));
	}
	
	public void PassiveColorDefenceBuffFinish(FunctionAction p)
	{
		string colorId = p.target.g1.color.id;
        // Matching colours go back to 0 reduction, and other victims keep their
        // supportDamageReduce.
        ActionMessageParams.GetAmountDelegate calcAmount = (victim) => (victim.color.id == colorId ? 
			0 : 
			victim.color.supportDamageReduce);
		post.MessageToActionGangsters("OnColorDefenceBuff", p.target, p.messageParams.Set(calcAmount));
	}
	
	public void PassiveHealonDeath(FunctionAction p)
	{
        Action<Gangster> onDeath = (deadman) =>
        {
			// When the callback runs, each target gangster heals a share of its own maxHealth: 400
			// × 15 / 100 = 60.
			ActionMessageParams.GetAmountDelegate calcAmount = (victim) => victim.maxHealth * p.values[0] / 100f;
            post.MessageToActionGangsters("OnTakeHealth", p.target, p.messageParams.Set(calcAmount));
        };
        p.target.g1.onDeathAction = onDeath;
	}
	
	public void PassiveHealonDeathFinish(FunctionAction p)
	{
        p.target.g1.onDeathAction = null;
	}
}
