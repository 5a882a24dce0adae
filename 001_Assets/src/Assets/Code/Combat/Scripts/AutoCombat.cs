/*
 * Lets an AI play the player's side. FillFromTable reads the time boost, the unlock house key and
 * a space-separated tactic list from a table. OnAwake adds a PlayerAIBase to the rules object and
 * wires the bar's auto-fight button, so it must run before any other method here. Once activated,
 * the game is sped up, and each turn MakeAIOrders starts the AI's order coroutine on the combat.
 * Stop puts the time scale back to 1.
 */
using UnityEngine;

[System.Serializable]
public class AutoCombat : IFillableFromTable
{
	public bool activeOnStart = false;

	private bool _active = false;
	private CombatGUI _gui;
	private PlayerAIBase _autoAI;
	private System.Action  _actionStartTurn;
	private float _timeBoost = 1;

	private string _unlockHouse = string.Empty;
	private string _tacktics = string.Empty;

	bool IFillableFromTable.FillFromTable(Table table)
	{
		_timeBoost = table.FindRow("AutoCombatTimeBoost").GetFloatValue("Param");
		_unlockHouse = table.FindRow("AutoCombatUnlockHouse").GetValue("Param");
		_tacktics = table.FindRow("AutoCombatTactics").GetValue("Param");
		return true;
	}

	public bool IsActive()
	{
		return _active;
	}

	public void OnAwake(CombatGUI gui, CombatRules rules, System.Action actionStartTurn)
	{
		_autoAI = rules.gameObject.AddComponent<PlayerAIBase>();
		_autoAI.OnAwake(rules.finder, rules.selector, rules.actionsManager, CombatSpawner.ourSide);
		_gui = gui;

		// The tutorial flag is read only here, so the button keeps whichever action was bound at
		// awake time for the rest of this combat.
		if(GameManager.instance.profile.prefs.wasAutoCombatTutorial == true)
		{
			_gui.bar.autoFightButton.SetAction(_gui.ShowAutoFightConfirm);
		}
		else
		{
			_gui.bar.autoFightButton.SetAction( () => {
				_gui.ShowAutoFightTutorial();
				GameManager.instance.profile.prefs.wasAutoCombatTutorial = true;
			});
		}


		_gui.bar.ShowAutoFightButton(false);
		_actionStartTurn = actionStartTurn;
	}

	public void OnActivateByButton()
	{
		Activate();
		if(_actionStartTurn != null)	_actionStartTurn();
	}

	/// <summary>
	/// Consumes activeOnStart once, so a restored auto-fight resumes without calling the start-turn
	/// callback that a button press would call.
	/// </summary>
	public void OnActivateFromSave()
	{
		if(activeOnStart)
		{
			activeOnStart = false;
			Activate();
		}
	}

	private void Activate()
	{
		_active = true;
		_gui.bar.ShowAutoFightButton(false);
		TimeBooster.instance.SetTimeScale(_timeBoost);	

		_autoAI.CancelOrders();
	}

	public void Stop()
	{
		if(!_active) return;
	
		_active = false;
		TimeBooster.instance.SetTimeScale(1);
	}

	public void FindAITactic()
	{
		if(_tacktics.Split(' ').Length > 0)
			_autoAI.SetTactic(_tacktics.Split(' ')[UnityEngine.Random.Range(0, _tacktics.Split(' ').Length)]);
	}
	public void DetectAIAgressors()
	{
		if(!_active) return;

		_autoAI.DetectAgressors();
	}

	public bool MakeAIOrders(Combat combat, CombatGUI gui)
	{
		// While inactive, the button shows only when the house named by _unlockHouse exists and
		// isn't LOCKED. Returning false tells the caller that no AI orders were started.
		if(!_active)
		{
			CardHouse house = GameManager.instance.profile.houseProgression[_unlockHouse];
			_gui.bar.ShowAutoFightButton(house != null && house.status != CardHouse.STATUS.LOCKED);
			return false;
		}
		
		gui.OnStartAIVisual(_autoAI.GetTactic(), combat.side);
		combat.StartCoroutine(_autoAI.MakeOrders(combat));

		return true;
	}
}
