/*
 * A combat unit component and its colour data: Gangster holds health, damage, counters and the
 * current orders (opponent, cover, support), and reacts to named messages delivered through
 * `post`, relaying each state change to its AI component and to visual handlers. GangsterColor
 * turns an attacker's raw damage into the damage actually taken, applying supporter bonuses,
 * colour coefficients, cover, damage spilled to supporters and shields, and it keeps a
 * per-attacker map of previewed damage. The many OnLooks handlers form a query protocol: a caller
 * broadcasts one shared array or list, and every gangster that receives it writes its own answer
 * into that object. Awake must fetch the AI before any property setter runs, since the Health,
 * Covered and OpponentId setters all call it. Stats come from SetDataFromCardAndCombat or
 * FillFromTable, and Start then pushes them through the setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor;
using UnityEngine;
using System.Text;
using Zenmetor.Localization;

public class Gangster : CombatMonoBehaviour, IFillableFromTable
{
	/// <summary>
	/// Multiplies damage when the crit roll in OnMakeDamage succeeds; with damage 10 and the
	/// default 2, a crit sends 20.
	/// </summary>
	public float critMultiplier = 2;
	/// <summary>
	/// A percentage on the 0–100 scale, compared with Random.Range(0, 100) in OnKill; the roll only
	/// happens when a spawner is set.
	/// </summary>
	public float reviveChance;
	public int reviveHealth;
	/// <summary>
	/// Also a percentage on the 0–100 scale, rolled once per shot in OnMakeDamage.
	/// </summary>
	public float criticalHitChance;
	
	public int maxHealth = 100;
	/// <summary>
	/// The value Counters is refilled to at wave start, after an attack and by OnResetTurnCounter.
	/// </summary>
	public int maxCounters = 2;
	public float damage = 10;
    /// <summary>
    /// The baseline damage captured in SetDataFromCardAndCombat; the Damage setter compares against
    /// it to raise the "boosted" visual flag.
    /// </summary>
    public float normalDamage
    {
        get { return _normalDamage; }
    }
	public string activeAbilityName;
	public string passiveAbilityName;
	public string weaponName = "Pistol1";
	public string colorName;
	
	/// <summary>
	/// Holds this unit's colour coefficients, shields and previewed damages; it is reloaded from
	/// Colors.xls by FillFromTable, OnChangeColor and OnResetColorCoefs.
	/// </summary>
	public GangsterColor color = new GangsterColor();
	public GangsterDrop drop = new GangsterDrop();
	public Weapon weapon;

    private GangsterAICombat _ai;
    private int _health;
    private bool _willRevive;
    public bool willRevive
    {
        get { return _willRevive; }
    }
    
    /// <summary>
    /// Set when a turn ends without an attack; while it is true, the Counters getter stops
    /// subtracting supporters, because OnCompleteTurn has already folded them into _counters.
    /// </summary>
    private bool _wasTurn;
    /// <summary>
    /// Set when a turn ends with an opponent; OnRestoreAfterTurn then refills counters instead of
    /// decrementing them.
    /// </summary>
    private bool _wasAttack;
	/// <summary>
	/// The raw counter value; Counters derives the effective value from it.
	/// </summary>
	private int _counters;
	private bool _covered;
	private float _normalDamage;
    
    /// <summary>
    /// One instance is reused, refilled with Set before each send instead of allocating a new one.
    /// </summary>
    public DamageMessageParams damageParams = new DamageMessageParams();
    public HealhMessageParams healthParams = new HealhMessageParams();
    /// <summary>
    /// A one-slot answer buffer for AskVisual; a visual handler answers by overwriting slot 0, and
    /// the slot keeps the last written value between calls.
    /// </summary>
    private bool[] _askParams = new bool[] { true };
    
    private Selector _selector;
	
	/// <summary>
	/// Subscribers are invoked in OnMakeDamage, OnTakeDamage and OnKill; OnKill clears all three
	/// after the death callback runs.
	/// </summary>
	public System.Action<Gangster> onMakeDamageAction;
	public System.Action<Gangster> onTakeDamageAction;
	public System.Action<Gangster> onDeathAction;
    
    public string Name
    {
        // Strips "ForDesigners" plus "Char" or "Enemy" according to the side, so
        // "ForDesignersCharBob" on our side yields "Bob"; SceneSide must be set first, and a name
        // shorter than the prefix makes Substring throw.
        get { return name.Substring("ForDesigners".Length + (SceneSide == CombatSpawner.ourSide ? "Char" : "Enemy").Length); }
        set 
		{ 
			name = "ForDesigners" + (SceneSide == CombatSpawner.ourSide ? "Char" : "Enemy") + value;
		}
    }
    
    public int Health 
    { 
        get { return _health; } 
        // The AI and the visuals are told before _health is stored, so a handler reading Health
        // during OnHealthChanged still sees the old value.
        set 
        {
            _ai.SetHealth(value);
            post.MessageToSelfVisual("OnHealthChanged", this, healthParams.Set(value, maxHealth));
            _health = value;
        } 
    }
    
    public bool Covered
    {
        get { return _covered; }
        // Supporters are released and the AI is updated only on a real change; the GUI refresh is
        // sent on every assignment.
        set 
        { 
            if (_covered != value)
            {
                post.MessageToSupporters("OnSkipSupport", this, null);
                _ai.SetCovered(value);
            }
            _covered = value;
            post.MessageToSelfVisual("OnGUIStateChanged", this, this);
        }
    }
    
    public int Counters
    {
        // Effective counters are the raw counters minus the supporter weight, unless the unit is
        // covered or its turn has already passed, and never below 0; for example, _counters 2 and
        // one supporter with the good-support bonus (weight 2) gives 0.
        get { return Mathf.Max(0, _counters - ((_covered || _wasTurn) ? 0 : GetSupportersNumber())); }
        set 
        {
            // Stores the raw value, but the broadcast carries the derived effective value.
            _counters = value;
            post.MessageToSelfVisual("OnCountersChanged", this, Counters);
        }
    }

    public float Damage
    {
        get { return damage; }
		set
		{
			damage = value;
         post.MessageToSetVisualParam("boosted", SceneSide, SceneId, value > _normalDamage);
         // Assigning OpponentId to itself reruns its setter, which withdraws the preview from the
         // current opponent and makes the AI retarget, so previews reflect the new damage.
         if (OpponentId != -1)
            {
                OpponentId = OpponentId;
            }
        }
    }
    		 
		 
    /// <summary>
    /// -1 means no opponent; opponent ids refer to the other side, 1 - SceneSide.
    /// </summary>
    private int _opponentId = -1;
    public int OpponentId
    {
        get { return _opponentId; }
        set
        {
            int oldOpponentId = _opponentId;
            _opponentId = value;
            // Whenever the old opponent was set, even if it is being set again, this attacker's
            // stored previewed damage is withdrawn from that opponent.
            if (oldOpponentId != -1)
            {
                post.MessageToGangster("OnTakeOffPotentialDamage", 1 - SceneSide, oldOpponentId, new object[] { SceneId, false });
                // Dropping to no opponent releases everyone supporting this unit.
                if (_opponentId == -1)
                {
                    post.MessageToSupporters("OnSkipSupport", this, null);
                }
            }
            // A change from -1 to -1 leaves the AI untouched.
            if (oldOpponentId != -1 || _opponentId != -1)
            {
                _ai.SetWavePositionAndTarget(true);
            }
            // The GUI is refreshed only while the AI has no pending orders.
            if (!_ai.HasOrders())
            {
                post.MessageToSelfVisual("OnGUIStateChanged", this, this);
            }
        }
    }
    		 
		 
    private int _supportId = -1;
    /// <summary>
    /// The SceneId of the same-side ally this unit supports, or -1 for none.
    /// </summary>
    public int SupportId
    {
        get { return _supportId; }
        set
        {
            // On a change, both the previous and the new supported ally recompute their counters
            // through OnSupportersChanged.
            if (_supportId != value)
            {
                int oldSupportId = _supportId;
                _supportId = value;
                post.MessageToSelfVisual("SetTargetForSupport", this, _supportId);
                if (oldSupportId != -1)
                {
                    post.MessageToGangster("OnSupportersChanged", SceneSide, oldSupportId);
                }
                if (_supportId != -1)
                {
                    post.MessageToGangster("OnSupportersChanged", SceneSide, _supportId);
                }
            }
            post.MessageToSelfVisual("OnGUIStateChanged", this, this);
        }
    }
    
    /// <summary>
    /// Set by OnSetAbilityReduceTurnCounter; while it matches an ally's SceneId, this unit counts
    /// twice in that ally's supporter number.
    /// </summary>
    private int _goodSupportTargetId = -1;
    
    /// <summary>
    /// Collects each supporter's damage increase, sorts ascending and drops the smallest _counters
    /// entries; for example, [0.1, 0.3, 0.2] with _counters 1 gives [0.2, 0.3], and when _counters
    /// is at least the count the list ends up empty.
    /// </summary>
    public List<float> GetSupportersDamageIncrease()
    {
        var d = new List<float>();		
        post.MessageToSupporters("OnLookDamageIncrease", this, d);
        d.Sort((x, y) => x < y ? -1 : x > y ? 1 : 0);
        for (int i = 0; i < _counters; i++)
        {
            if (d.Count > 0)
            {
                d.RemoveAt(0);
            }
        }
        return d;
    }
    
    public List<float> GetSupportersDamageReduse()
    {
        // Unlike the increase list, every supporter's reduction is kept, unsorted.
        var d = new List<float>();
        post.MessageToSupporters("OnLookDamageReduse", this, d);
        return d;
    }
    
    public int GetSupportersNumber()
    {
        // Slot 0 is the running count, and slot 1 lets a supporter whose good-support target is
        // this SceneId add 1 more; two supporters, one of them matching, give 3.
        var arr = new int[] { 0, SceneId };
        post.MessageToSupporters("OnLookAnyWithGoodSupporting", this, arr);
        return arr[0];
    }

	public void SetDataFromCardAndCombat(CardGangster card, CombatRatio ratio, Selector selector)
	{
        // The selector is stored even when card is null, because OnSelecterModeChanged and
        // OnNoCovering need it.
        _selector = selector;
		if (card == null)
		{ 
			return;
		}

		if (SceneSide == CombatSpawner.enemySide)
		{
			// For enemies, an optional per-card script is parsed as a table; column "d" of row 1,
			// when non-empty, overrides the drop chance, and the card is then tuned with that
			// table and the ratio.
			Table tableADSpecial = null;
			if(card.script != null && card.script != string.Empty)
			{
				tableADSpecial = new Table();
				tableADSpecial.LoadFromScript(card.script);
				tableADSpecial.FindRow(1);
				if(tableADSpecial.GetValue("d") != string.Empty)
					drop.charChance = tableADSpecial.GetFloatValue("d");
			}
			card.TuneForCombat(tableADSpecial, ratio);
		}

		maxHealth = Mathf.RoundToInt(card.health);
		damage = card.damage;
		maxCounters = card.data.counter;
		activeAbilityName = card.data.abilityActive != null ? card.data.abilityActive.id : string.Empty;
		// Baseline damage for the boosted check; _health is written directly, skipping the AI and
		// visual messages the Health setter sends.
		_normalDamage = damage;
		_health = maxHealth;
        // Analytics are reported only for our side.
        if (SceneSide == CombatSpawner.ourSide)
            GameAnalytics.CharacterEquped(Name, card.level);
	}

    /// <summary>
    /// Updates health and the visuals but does not call the AI's SetHealth.
    /// </summary>
    public void SetHealthQuiet(int value)
    {
        _health = value;
        post.MessageToSelfVisual("OnHealthChanged", this, healthParams.Set(value, maxHealth));
    }

    bool IFillableFromTable.FillFromTable(Table table)
    {
        weaponName = table.GetValue("Weapon");
        activeAbilityName = table.GetValue("AbilityActive");
        passiveAbilityName = table.GetValue("AbilityPassive");
        colorName = table.GetValue("Color");
        maxCounters = table.GetIntValue("Counter");
        maxHealth = table.GetIntValue("Health");
        damage = table.GetFloatValue("Damage");
        ((IFillableFromTable)drop).FillFromTable(table);

        GameManager.instance.config.FillObject(color, "Colors.xls", 0, colorName);
        return true;
    }
    
    public void OnSupportersChanged()
    {
        // Dead units ignore supporter changes.
        if (Health <= 0)
        {
            return;
        }
        post.MessageToSelfVisual("OnCountersChanged", this, Counters);
        post.MessageToSelfVisual("OnSupportersChanged", this, GetSupportersNumber());
        // A unit whose effective counters are still positive cannot keep an opponent, so the order
        // is dropped; otherwise the self-assignment refreshes the previews.
        if (Counters > 0 && OpponentId != -1)
        {
            OpponentId = -1;
        }
        else if (OpponentId != -1)
        {
            OpponentId = OpponentId;
        }
    }

    private void Awake()
    {
        // Fetched in Awake so it exists before Start and before any message reaches a setter.
        _ai = GetComponent<GangsterAICombat>();
    }
    
    private void Start()
    {
        // Pushes the initial values through the setters so the AI and the visuals receive them;
        // Damage = damage raises the boosted flag if damage is above the baseline.
        Health = maxHealth;
        OpponentId = -1;
        Damage = damage;
        post.MessageToSelfVisual("OnSpawn", this);
    }
    
    public void OnStart()
    {
        post.MessageToSelfVisual("OnStartVisual", this);
        post.MessageToSelfVisual("OnCountersChanged", this, Counters);
    }
    
    public void OnStartWave()
    {
        // Wave start clears all orders and refills counters.
        _ai.SetWavePositionAndTarget(false);
        Covered = false;
        _wasAttack = false;
        Counters = maxCounters;
        SupportId = -1;
    }

    public void OnPrepareTurn()
    {
        Covered = false;
        OpponentId = -1;
        // Covered was just set to false, so this release of supporters is always sent.
        if (! Covered)
        {
            post.MessageToSupporters("OnSkipSupport", this, null);
        }
        _wasTurn = false;
    }

    public void OnSkipSupport()
    {
        SupportId = -1;
    }
    
    public void OnCompleteTurn()
    {
        // A living unit with an opponent fires; otherwise the effective counters are frozen into
        // _counters and _wasTurn stops further supporter subtraction, so _counters 2 with one
        // supporter becomes 1.
        if (_opponentId != -1 && Health > 0)
        {
            _ai.SetBullets();
            _wasAttack = true;
        }
        else
        {
            _counters = Counters;
            _wasTurn = true;
        }
    }

    public void OnRestoreAfterTurn()
    {
        // After an attack, counters refill to maxCounters; otherwise the effective count drops by
        // 1, with 0 as the floor.
        if (_wasAttack) 
        { 
            _wasAttack = false; 
            Counters = maxCounters; 
        }
        else
        {
            var cn = Counters;
            cn--;
            if (cn < 0) { cn = 0; }
            Counters = cn;
        }
    }
    
    /// <summary>
    /// Only living units on our side play the win visual, but every unit drops its opponent.
    /// </summary>
    private void OnWin()
    {
        if (SceneSide == CombatSpawner.ourSide && Health > 0)
        {
            post.MessageToSelfVisual("OnWinVisual", this);
        }
        OpponentId = -1;
    }
    
    private void OnSelecterModeChanged()
    {
        post.MessageToSelfVisual("OnEnableSelection", this, _selector.CanBeSelected(this));
    }
	
	/// <summary>
	/// Each setter sends its own messages, in the order opponent, cover, support.
	/// </summary>
	public void SetOrder(int opponentId, bool covered, int supportId)
	{
		OpponentId = opponentId;
        Covered = covered;
        SupportId = supportId;
	}
    
    public void CancelOrder()
    {
        OpponentId = -1;
        Covered = false;
        SupportId = -1;
    }

    private void OnTakeDamage(DamageMessageParams damageEvent)
    {
        // A weapon hit carries the attacker's colour, supporter bonuses, SceneId and crit flag.
        OnTakeDamage(damageEvent.damage, damageEvent.color, damageEvent.supportersDamageIncrease, damageEvent.sceneId, damageEvent.crit, true);
    }

    private void OnTakeDamage(ActionMessageParams damageEvent)
    {
        // Ability damage takes its amount for this unit from the action and passes no supporter
        // list.
        OnTakeDamage(damageEvent.GetAmountForGangster(this), damageEvent.color, null, -1, false, false);
    }

    private void OnTakeDamage(float attackerDamage)
    {
        OnTakeDamage(attackerDamage, null, null, -1, false, false);
    }

    private void OnTakeDamage(float attackerDamage, GangsterColor attackerColor, List<float> attackerSupportersDamageIncrease, int attackerSceneId, bool wasCrit, bool fromWeapon)
    {
        float damageToSupporters = 0;        
        attackerDamage = color.CalcDamage(attackerDamage, attackerColor, attackerSupportersDamageIncrease, GetSupportersDamageReduse(), _covered, out damageToSupporters);
        // Because CalcDamage raises results below 1 to 1 before shields, a result of 0 or less
        // comes only from shields, and it shows as absorbed.
        if (attackerDamage <= 0)
        {
            post.MessageToSelfVisual("OnAbsorbedVisual", this, null);
            return;
        }
        
        int damage = Mathf.RoundToInt(attackerDamage);
        // Damage between 0 and 0.5 rounds to 0 and returns without any visual.
        if (damage <= 0)
        {
            return;
        }
        // Health reaching 0 here does not call OnKill.
        Health -= Mathf.Min(Health, damage);
        if (onTakeDamageAction != null)
        {
            onTakeDamageAction(this);
        }
        if (wasCrit)
        {
            post.MessageToSelfVisual("OnTakeCritDamageVisual", this, damage);
        }
        else
        {
            post.MessageToSelfVisual("OnTakeDamageVisual", this, damage);
        }
        if (damageToSupporters > 0)
        {
            // Supporters receive the per-supporter share without an attacker colour, so no colour
            // coefficient or shield applies to it, but each supporter's own cover does.
            post.MessageToSupporters("OnTakeDamage", this, damageParams.Set(null, wasCrit, damageToSupporters, null, attackerSceneId, false)); 
        }
    }

    private void OnTakePotentialDamage(DamageMessageParams damageEvent)
    {
        OnTakePotentialDamage(damageEvent.damage, damageEvent.color, damageEvent.supportersDamageIncrease, damageEvent.sceneId, damageEvent.targeting);
    }

    private void OnTakePotentialDamage(float attackerDamage, GangsterColor attackerColor, List<float> attackerSupportersDamageIncrease, int attackerSceneId, bool targeting)
    {
        float damageToSupporters = 0;        

        float totalDamage = color != null ? color.CalcDamage(attackerDamage, attackerColor, attackerSupportersDamageIncrease, GetSupportersDamageReduse(), _covered, out damageToSupporters) : attackerDamage;
        if (targeting)
        {
            // Sends the rounded damage together with the colour coefficient as a percentage.
            post.MessageToSelfVisual("OnTargetingPotentialDamageChanged", this, new int[] { Mathf.RoundToInt(totalDamage), color.GetDamageFromColorCoef(attackerColor) });
        }
        else
        {
            // Keyed by attacker SceneId, so repeated previews from one attacker overwrite its
            // entry instead of stacking.
            color.potentialDamages[attackerSceneId] = Mathf.RoundToInt(totalDamage);
            post.MessageToSelfVisual("OnTotalPotentialDamageChanged", this, color.CalcTotalPotentialDamage());
            if (damageToSupporters != 0)
            {
                damageParams.Set(null, false, damageToSupporters, null, attackerSceneId, targeting);
                post.MessageToSupporters("OnTakePotentialDamage", this, damageParams); 
            }
        }
    }

    public void OnTakeOffPotentialDamage(object[] parameters)
    {
        OnTakeOffPotentialDamage((int)parameters[0], ((bool)parameters[1]));
        if (!((bool)parameters[1]))
        {
            post.MessageToSupporters("OnTakeOffPotentialDamage", this, parameters);
        }
    }

    public void OnTakeOffPotentialDamage(int attackerSceneId, bool targeting)
    {
        if (!targeting)
        {
            // Removing an absent key is harmless; the total is re-sent either way.
            color.potentialDamages.Remove(attackerSceneId);
        }
        post.MessageToSelfVisual("OnTotalPotentialDamageChanged", this, color.CalcTotalPotentialDamage());
    }

    private void OnTakeHealth(ActionMessageParams healEvent)
    {
        // The visual shows the full rounded heal even when it is then clamped; Health 90, max 100,
        // heal 25 shows 25 and ends at 100.
        float damage = healEvent.GetAmountForGangster(this);
        int d = Mathf.RoundToInt(damage);
        if (d > 0)
        {
            post.MessageToSelfVisual("OnTakeHealthVisual", this, d);
        }
        if (Health + d > maxHealth)
        {
            d = maxHealth - Health;
        }
        Health += d;
    }
    
    private void OnReflex(ActionTarget p)
    {
        _ai.Reflex(p);
    }

    public void OnKill()
    {
        // Health is zeroed directly, without the setter's messages, and the death broadcast lets
        // attackers drop this target.
        _health = 0;
        post.MessageToGangsters("OnGangsterDeath", this);
        // Without a spawner, revival only needs reviveHealth > 0; with one, the chance roll must
        // also pass.
        _willRevive = (spawner == null || UnityEngine.Random.Range(0f, 100f) < reviveChance) && reviveHealth > 0;
        if (onDeathAction != null)
        {
            onDeathAction(this);
        }
        // Callbacks are cleared after the death callback so none of them fire again unless
        // reassigned.
        onMakeDamageAction = null;
        onTakeDamageAction = null;
        onDeathAction = null;
        if (spawner)
        {
            spawner.KillGangster(this, _willRevive);
        }
    }
    
    public void OnMakeDamage()
    {
        if (OpponentId == -1)
        {
            return;
        }
        if (onMakeDamageAction != null)
        {
            onMakeDamageAction(this);
        }
        
        // The target and the filled damageParams instance are taken now, while the damage message
        // itself goes out after WeaponVisual.rayDelay; the same delayed OnLooseOpponent to itself
        // clears the order after each shot.
        bool isCrit = UnityEngine.Random.Range(0f, 100f) < criticalHitChance;
        StartCoroutine(post.WaitAndMessageToGangster(WeaponVisual.rayDelay, "OnTakeDamage", 1 - SceneSide, _opponentId, damageParams.Set(color, isCrit, damage * (isCrit ? critMultiplier : 1), GetSupportersDamageIncrease(), SceneId, false)));
        StartCoroutine(post.WaitAndMessageToGangster(WeaponVisual.rayDelay, "OnLooseOpponent", SceneSide, SceneId, null));
    }

    public void OnMakePotentialDamage(bool targeting)
    {
        // The preview uses plain damage, without a crit roll; targeting previews go to every
        // opponent, otherwise only the current opponent stores one.
        damageParams.Set(color, false, damage, GetSupportersDamageIncrease(), SceneId, targeting);
        if (targeting)
        {
            post.MessageToOpponents("OnTakePotentialDamage", this, damageParams);
        }
        else
        {
            post.MessageToOpponent("OnTakePotentialDamage", this, damageParams); 
        }
    }
    
    public void OnRevive()
    {

        // The spawner is told first, and health is then restored through the setter so the AI and
        // the visuals update.
        if (spawner)
        {
            spawner.ReviveGangster(this);
        }
        Health = reviveHealth;
        _willRevive = false;
        post.MessageToSelfVisual("OnReviveVisual", this);
    }
    
    public void OnNeedDestroy()
    {
        // Stops supporting its own target and releases its supporters before the kill visuals and
        // removal.
        OnSkipSupport();
        post.MessageToSupporters("OnSkipSupport", this, null);
        post.MessageToSelfVisual("OnKillVisual", this);
        post.MessageToWeaponVisual("OnKillVisual", SceneSide, SceneId, null);
        if (spawner)
        {
            spawner.DestroyGangster(this);
        }
    }
    
    public bool AskVisual(string message)
    {
        // Visual handlers answer by writing slot 0 of the shared buffer.
        post.MessageToSelfVisual(message, this, _askParams);
        return _askParams[0];
    }

    public bool IsFree()
    {
        // Free means idling, not stepping visually, not just starting to idle and holding no AI
        // orders.
        return IsIdler() && !_ai.idlingJustStarted && !_ai.HasOrders();
    }

    public string DebugBusyState()
    {
        // Shows the AI state only when it is not idling, followed by the stepping, just-started
        // and orders flags.
        return (!_ai.IsIdling() ? _ai.DebugState() + "||" : string.Empty) + AskVisual("IsStappingVisual") + "||" + _ai.idlingJustStarted + "||" + _ai.HasOrders();
    }

    public bool IsIdler()
    {
        return _ai.IsIdling() && !AskVisual("IsStappingVisual");
    }

    public bool IsOnRest()
    {
        return _ai.IsResting() && ! AskVisual("IsStappingVisual");
    }
    
    private void OnLooksActors(object[] objects)
    {
        // Query: any busy unit writes its SceneId, so the last busy responder is the one reported.
        if (!IsFree())
        {
            objects[0] = SceneId;
        }
    }

    private void OnLooksRunner(object[] objects)
    {
        // Reports a unit that is running or visually far away; the last one to answer wins.
        if (_ai.IsRunning() || AskVisual("IsFarAwayVisual"))
        {
            objects[0] = SceneId;
        }
    }
    
    private void OnLooksTarget(object[] objects)
    {
        if (_ai.IsHidden())
        {
            return;
        }
        // The first visible unit other than the asker in slot 1 claims slot 0; later ones see it
        // is no longer -1.
        if ((int)(objects[0]) == -1 && this != (Gangster)(objects[1]))
        {
            objects[0] = SceneId;
        }
    }
    
    private void OnLooksLowestHPTarget(object[] objects)
    {
        if (_ai.IsHidden())
        {
            return;
        }
        // Slot 0 holds the best health and slot 1 its SceneId; on equal health the earlier
        // responder is kept.
        if ((int)(objects[1]) == -1 || Health < (int)(objects[0]))
        {
            objects[1] = SceneId;
            objects[0] = Health;
        }
    }
    
    private void OnLooksLowestHPForColor(object[] objects)
    {
		if (!_ai || _ai.IsDying())
		{ 
			return;
		}
        // Effective health is Health divided by the attacker's coefficient against this colour
        // (slot 2); Health 60 with coefficient 1.5 scores 40 and beats a neutral unit with 50.
        if ((int)(objects[1]) == -1 || Health / ((GangsterColor)(objects[2])).attackCoefs[color.id] < (float)(objects[0]))
        {
            objects[1] = SceneId;
            objects[0] = Health / ((GangsterColor)(objects[2])).attackCoefs[color.id];
        }
    }

    private void OnLooksIdlers(List<Gangster> objects)
    {
        // Idle means neither supporting nor targeting; cover is ignored.
        if (_supportId == -1 && _opponentId == -1)
        {
            objects.Add(this);
        }
    }

    private void OnLooksWithOrders(List<Gangster> objects)
    {
        if (Covered || _opponentId != -1 || _supportId != -1)
        {
            objects.Add(this);
        }
    }

    private void OnLooksAttackers(List<Gangster> objects)
    {
        if (_ai.IsShooting())
        {
            objects.Add(this);
        }
    }
    
    private void OnLooksUncovered(List<Gangster> objects)
    {
        if (! _covered)
        {
            objects.Add(this);
        }
    }
    
    private void OnLooksBadCoverer(List<Gangster> objects)
    {
        // Collects units that still have counters yet are neither covered nor supporting.
        if (Counters != 0 && ! Covered && _supportId == -1)
        {
            objects.Add(this);
        }
    }
    
    private void OnLooksBadTargeter(List<Gangster> objects)
    {
        // Collects units with no opponent, no counters left and no support order.
        if (_opponentId == -1 && Counters == 0 && _supportId == -1)
        {
            objects.Add(this);
        }
    }
    
    private void OnLooksNotIdealTargeter(List<Gangster> objects)
    {
        int ideal = finder.FindTarget(this, 1 - SceneSide, "bestTarget");
        int idealWithout = finder.FindTarget(this, 1 - SceneSide, "bestTargetWithoutRetargeting");
        // Because && binds tighter than ||, this is true when there is no opponent, or when an
        // ideal target exists and the current one matches neither the ideal nor the
        // ideal-without-retargeting.
        if (_opponentId == -1 || ideal != -1 && _opponentId != ideal && (idealWithout == -1 || _opponentId != idealWithout))
        {
            if (Counters == 0 && _supportId == -1)
            {
                objects.Add(this);
            }
        }
    }

    private void OnLooksReady(List<Gangster> objects)
    {
        // Uses raw _counters, not the effective Counters.
        if (_counters == 0)
        {
            objects.Add(this);
        }
    }
    
    private void OnLooksAll(List<Gangster> objects)
    {
        objects.Add(this);
    }
    
    private void OnLooksHighestDamageTargetWithCounterLess(object[] objects)
    {
        // Units holding at least the threshold in slot 2 (and more than 0) are skipped; units with
        // 0 counters are always considered.
        if (_counters > 0 && _counters >= (int)(objects[2]))
        {
            return;
        }
        OnLooksHighestDamageTarget(objects);
    }
    
    private void OnLooksHighestDamageTarget(object[] objects)
    {
		if (_ai.IsDying())
		{ 
			return;
		}
        // Slot 0 holds the best damage as a float and slot 1 its SceneId; on equal damage the
        // earlier responder is kept.
        if ((int)(objects[1]) == -1 || damage > (float)(objects[0]))
        {
            objects[1] = SceneId;
            objects[0] = damage;
        }
    }

    private void OnLooksLowestDamageTarget(object[] objects)
    {
		if (_ai.IsDying())
		{ 
			return;
		}
        // When slot 2 is true, units that are supporting are excluded.
        if ((bool)(objects[2]) && SupportId != -1)
        {
            return;
        }
        if ((int)(objects[1]) == -1 || damage < (float)(objects[0]))
        {
            objects[1] = SceneId;
            objects[0] = damage;
        }
    }
    
    private void OnLooksBestTarget(object[] objects)
    {
		if (_ai.IsDying())
		{ 
			return;
		}
        // Slots: 0 category text, 1 chosen SceneId, 2 attacker, 3 chosen damage, 4 overkill check
        // on, 5 chosen health, 6 chosen has good damage, 7 whether cover counts.
        var attacker = (Gangster)(objects[2]);
        float sd;
        var damageToMe = Mathf.RoundToInt(color.CalcDamage(attacker.damage, attacker.color, attacker.GetSupportersDamageIncrease(), GetSupportersDamageReduse(), _covered && (bool)objects[7], out sd));
        // With the check on, good damage means health exceeds the previewed total minus this
        // attacker's own fresh estimate if it already has an entry; Health 50, total 60, estimate
        // 20 gives 40 < 50, which is good.
        bool goodDamage = !(bool)objects[4] || Health > color.CalcTotalPotentialDamage() - (color.potentialDamages.ContainsKey(attacker.SceneId) ? damageToMe : 0);
        string myType = color.GetDamageFromColorText(attacker.color);
        // A better colour category wins: good beats normal or bad, and normal beats bad.
        bool needSetColors = (((int)objects[1]) == -1
            || (myType == Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GOOD_TARGET") && (string)objects[0] != myType)
            || (myType == Zenmetor.Localization.Strings.GetString("IDS_TEXTS_NORMAL_TARGET") && (string)objects[0] == Zenmetor.Localization.Strings.GetString("IDS_TEXTS_BAD_TARGET")));
        if ((int)(objects[1]) == -1 || (!goodDamage && !(bool)objects[6] && damageToMe > (int)(objects[3]) || goodDamage))
        {
            // Replaces the choice when it gains good damage, deals more, or deals equal damage
            // with a better colour, or the same colour and lower health.
            if (goodDamage && !(bool)objects[6] || (damageToMe > (int)(objects[3]) || damageToMe == (int)(objects[3]) && (needSetColors || (string)objects[0] == myType && Health < (int)(objects[5]))))
            {
                objects[0] = myType;
                objects[1] = SceneId;
                objects[3] = damageToMe;
                objects[5] = Health;
                objects[6] = goodDamage;
            }
        }
    }
    
    private void OnLooksWithGoodTarget(List<Gangster> objects)
    {
        // Collects units for which the finder reports a good target on the other side.
        if (finder.FindTarget(this, 1 - SceneSide, "goodTarget") != -1)
        {
            objects.Add(this);
        }
    }
    
    private void OnLooksGoodTarget(object[] objects)
    {
        var attacker = (Gangster)(objects[0]);
        string myType = color.GetDamageFromColorText(attacker.color);
        // Any opposing unit the attacker (slot 0) deals bonus damage to writes its SceneId, so the
        // last responder wins.
        if (myType == Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GOOD_TARGET"))
        {
            objects[1] = SceneId;
        }
    }

    private void OnLooksResurectingGangster(object[] objects)
    {
        if (_ai.IsHidden())
        {
            objects[0] = true;
        }
    }
    
    private void OnSumHealth(float[] objects)
    {
        objects[0] += Health;
    }

    private void OnCollectNames(string[] objects)
    {
        objects[0] += Name + " ";
    }
    
    private void OnLookAlive(int[] objects)
    {
            if (Health > 0)
            {
                objects[0]++;
            }
    }
    
    private void OnLookAny(int[] objects)
    {
        objects[0]++;
    }
    
    private void OnLookAnyWithGoodSupporting(int[] objects)
    {
        // Sent to the asker's supporters: each adds 1, plus 1 more when its good-support target is
        // the asker (slot 1).
        objects[0]++;
        if (_goodSupportTargetId == objects[1])
        {
            objects[0]++;
        }
    }
    
    private void OnLookDamageIncrease(List<float> objects)
    {
        objects.Add(color.supportDamageIncrease);
    }
    
    private void OnLookDamageReduse(List<float> objects)
    {
        objects.Add(color.supportDamageReduce);
    }
    
    private void OnLookCounters(int[] objects)
    {
        // Sums raw counters, without supporter subtraction.
        objects[0] += _counters;
    }
    
    private void OnSetShield(ActionMessageParams shieldEvent)
    {
        // The amount is applied to the caster's colour only, or to every colour when no colour is
        // given.
        color.OnSetShieldFilters(shieldEvent.GetAmountForGangster(this), shieldEvent.color);
    }

    private void OnSetShield(float shield)
    {
        color.OnSetShieldFilters(shield, null);
    }

    private void OnChangeGoodTargetDamage(ActionMessageParams damageEvent)
    {
        // The multiplier scales only coefficients above 1; the opponent is refreshed so previews
        // use it.
        color.ChangeGoodTargetDamage(damageEvent.GetAmountForGangster(this));
        if (OpponentId != -1)
        {
            OpponentId = OpponentId;
        }
    }
    
    public void OnGangsterDeath(Gangster deadman)
    {
        if (SceneSide == 1 - deadman.SceneSide && _opponentId == deadman.SceneId)
        {
            OpponentId = -1;
        }
    }
    
    public void OnGangsterRun(Gangster runer)
    {
        if (SceneSide == 1 - runer.SceneSide && _opponentId == runer.SceneId)
        {
            OpponentId = -1;
        }
    }
    
    public void OnLooseOpponent()
    {
        OpponentId = -1;
    }
    
    public void OnResetTurnCounter()
    {
		Counters = maxCounters;
    }
    
    public void OnReduceTurnCounter(int turns)
    {
		Counters = _counters - Math.Min(_counters, turns);
    }
    
    public void OnChangeColorCoefs(float value)
    {
        // value is a percentage that sets this unit's coefficient against every colour to the same
        // figure, so 150 gives 1.5; the opponent is refreshed because this attacker's output
        // changed.
        color.SetAttackCoefs(value / 100);
        if (OpponentId != -1)
        {
            OpponentId = OpponentId;
        }
    }

    public void OnChangeColor(string colorId)
    {
        // Loads another Colors.xls row into the colour; OnResetColorCoefs reloads the row named by
        // colorName.
        GameManager.instance.config.FillObject(color, "Colors.xls", 0, colorId);
    }
    
    public void OnResetColorCoefs()
    {
        GameManager.instance.config.FillObject(color, "Colors.xls", 0, colorName);
    }

    public void OnIgnoreCover(bool ignoreCover)
    {
        color.ignoreCover = ignoreCover;
    }

    public void OnAttackSupportBuff(float value)
    {
        color.additionalSupportDamageIncrease = value;
    }
    
    public void OnDefenceBuff(float value)
    {
        color.additionalCoverDamageReduce = value;
    }
    
    public void OnColorDamageBuff(ActionMessageParams buffEvent)
    {
        color.supportDamageIncrease = buffEvent.GetAmountForGangster(this);
    }
    
    public void OnColorDefenceBuff(ActionMessageParams buffEvent)
    {
        color.supportDamageReduce = buffEvent.GetAmountForGangster(this);
    }

    public void OnNoCovering(bool blockCovering)
    {
        // An empty string is passed to leave no button blocked.
        _selector.adviser.SetBlockedButtons(blockCovering ? "ButtonCover" : string.Empty, SceneSide, SceneId);
    }
    
    public void OnSetAbilityReduceTurnCounter(int id)
    {
        _goodSupportTargetId = id;
        // The supported ally is notified only when the good-support target is cleared, so its
        // counters are recomputed.
        if (_supportId != -1 && _goodSupportTargetId == -1)
        {
            post.MessageToGangster("OnSupportersChanged", SceneSide, _supportId);
        }
    }
    public void OnSetReviveHealth(float percent)
    {
        // Truncates toward zero: maxHealth 200 and 25 give 50.
        reviveHealth = (int)(maxHealth * percent / 100);
    }
}


[Serializable]
public class GangsterColor : IFillableFromTable
{
    public string id;
    /// <summary>
    /// Static, so it is shared by every instance and overwritten by each FillFromTable.
    /// </summary>
    static public int colorsNumber;
    /// <summary>
    /// Default increase each supporter adds: +10% per supporter.
    /// </summary>
    static public float gangsterDamageIncrease = 0.1f;
    /// <summary>
    /// Cover removes 35%, and with supporters 75% of the covered damage is moved to them.
    /// </summary>
    static public float coverDamageReduce = 0.35f;
    static public float gangstersDamageReduce = 0.75f;
    
    public Color clothColor;
    public int clanIconIndex;
    
    public bool ignoreCover;
    public float supportDamageIncrease = gangsterDamageIncrease;

    public float supportDamageReduce;
    
    public float additionalSupportDamageIncrease;
    public float additionalCoverDamageReduce;
    
    /// <summary>
    /// Keyed by victim colour id: the multiplier this colour deals against that colour, read from
    /// the table as percentages over 100.
    /// </summary>
    public Dictionary<string, float> attackCoefs = new Dictionary<string, float>();
    private float _goodTargetMultiplier = 1;

    /// <summary>
    /// Keyed by attacker colour id: the fraction of damage blocked, where 0 means no shield.
    /// </summary>
    public Dictionary<string, float> shields = new Dictionary<string, float>();
    /// <summary>
    /// Attacker SceneId mapped to previewed rounded damage.
    /// </summary>
    public Dictionary<int, int> potentialDamages = new Dictionary<int, int>();


    bool IFillableFromTable.FillFromTable(Table table)
    {
        // The id is the UID with "Color" stripped; row 0 cells 1 through colorsNumber name the
        // colours.
        id = table.GetValue("UID").Substring("Color".Length);
        clothColor = Utils.StringToColor(table.GetValue("Cloth Color"));
        clanIconIndex = table.GetIntValue("ClanIconIndex");
        colorsNumber = table.GetSignificantRowsNumber();
        // Clearing first keeps Add from throwing on a reload and also zeroes the shields.
        attackCoefs.Clear();
        shields.Clear();
        for (int i = 0; i < colorsNumber; i++)
        {
            attackCoefs.Add(table.rows[0].cells[i + 1], table.GetFloatValue(table.rows[0].cells[i + 1]) / 100);
            shields.Add(table.rows[0].cells[i + 1], 0);
        }
        return true;
    }
    
    public float CalcDamage(float attackerDamage, GangsterColor attackerColor, List<float> attackerSupportersDamageIncrease, List<float> supportersDamageReduce, bool covered, out float damageToSupporters)
    {
        damageToSupporters = 0;
        float mult = 1;
        if (attackerSupportersDamageIncrease != null)
        {
            for (int i = 0; i < attackerSupportersDamageIncrease.Count; i++)
            {
                mult += attackerSupportersDamageIncrease[i] + attackerColor.additionalSupportDamageIncrease;
            }
        }
        attackerDamage *= mult;
        if (attackerColor != null)
        {
            attackerDamage = attackerColor.GetDamageToColor(attackerDamage, this);
        }
        if (covered && !ignoreCover)
        {
            // Covered: 100 becomes 65. With two supporters at 0.1 reduction each, each supporter
            // gets 24.375 and this unit gets 16.25 × 0.8 = 13.
            attackerDamage *= (1 - coverDamageReduce);
            attackerDamage *= (1 - additionalCoverDamageReduce);
            if (supportersDamageReduce != null && supportersDamageReduce.Count > 0)
            {
                damageToSupporters = attackerDamage * gangstersDamageReduce / supportersDamageReduce.Count;
                attackerDamage *= Mathf.Max(0, 1 - gangstersDamageReduce);
                mult = 1;
                for (int i = 0; i < supportersDamageReduce.Count; i++)
                {
                    mult -= supportersDamageReduce[i];
                }
                attackerDamage *= mult;
            }
        }
        // Anything below 1, including a negative mult, becomes 1 before shields, so only a shield
        // can bring damage to 0.
        if (attackerDamage < 1)
        {
            attackerDamage = 1;
        }
        attackerDamage = PassDamageWithSield(attackerDamage, attackerColor);
        return attackerDamage;
    }
    
    public int CalcTotalPotentialDamage()
    {
        int sum = 0;
        foreach(int i in potentialDamages.Values)
        {
            sum += i;
        }
        return sum;
    }

    private float PassDamageWithSield(float damage, GangsterColor attackerColor)
    {
        // The attacker's colour id must be a shield key, which FillFromTable creates for every
        // colour column; a shield of 0.4 removes 40%.
        if (attackerColor != null && shields[attackerColor.id] > 0)
        {
            damage -= shields[attackerColor.id] * damage;
        }
        // Clamped at 0, so a shield fraction above 1 yields 0, not negative damage.
        return Math.Max(0,damage);
    }
    
    public void ChangeGoodTargetDamage(float multiplier)
    {
        _goodTargetMultiplier = multiplier;
    }
    
    public void OnSetShieldFilters(float part, GangsterColor casterColor)
    {
        if (casterColor != null)
        {
            shields[casterColor.id] = part;
        }
        else
        {
            var keys = attackCoefs.Keys.ToList();
            foreach (string key in keys)
            {
                shields[key] = part;
            }
        }
    }

    private float GetDamageToColor(float damage, GangsterColor victimColor)
    {
        return damage * GetCoef(victimColor.id);
    }

    public int GetDamageFromColorCoef(GangsterColor attackerColor)
    {
        // Returns the attacker's coefficient against this colour as a truncated percentage, so 1.5
        // gives 150.
        return (int)(attackerColor.GetDamageToColor(1, this) * 100);
    }
    
    public void SetAttackCoefs(float value)
    {
        var keys = attackCoefs.Keys.ToList();
        foreach (string key in keys)
        {
            attackCoefs[key] = value;
        }
    }

    public float GetCoef(string id)
    {
        // Only favourable coefficients are scaled: 1.5 with multiplier 2 gives 3, while 0.8 stays
        // 0.8.
        if (attackCoefs[id] > 1)
        {
            return attackCoefs[id] * _goodTargetMultiplier;
        }
        return attackCoefs[id];
    }

    public string GetDamageFromColorText(GangsterColor attackerColor)
    {
        // Classifies this colour as the attacker's good, bad or normal target by whether its
        // coefficient is above, below or equal to 1.
        if (attackerColor.GetCoef(id) > 1)
        {
            return Zenmetor.Localization.Strings.GetString("IDS_TEXTS_GOOD_TARGET");
        }
        if (attackerColor.GetCoef(id) < 1)
        {
            return Zenmetor.Localization.Strings.GetString("IDS_TEXTS_BAD_TARGET");
        }
        return Zenmetor.Localization.Strings.GetString("IDS_TEXTS_NORMAL_TARGET");
    }
}    
