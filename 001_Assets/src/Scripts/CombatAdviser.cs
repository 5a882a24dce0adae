/*
 * Drives tutorial hints in combat. A space-separated advice string from SetAdvises picks which bar
 * button or gangster card should blink, and a per-gangster blocked-button table records which
 * buttons are off-limits. OnAwake must run first, because it stores the GUI and finder and fills
 * that table. Each Show method first clears the previous blink through HideAdvice, then picks a
 * target through the finder. TryCreateBlinking attaches the blink to the card's parent and, in
 * strict mode, disables the other cards on that side.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Класс реализующий советы и подсказки игроку во время обучения.
/// </summary>
public class CombatAdviser : MonoBehaviour
{
	/// <summary>
	/// Index of the single card left enabled by strict mode, or -1 when none.
	/// </summary>
	public int onlyId = -1;
	private string _advices = string.Empty;
	/// <summary>
	/// Outer index is the scene side (0 or 1), inner is the gangster id; entries are matched with
	/// Contains.
	/// </summary>
	private string[][] _blockedButtons = new string[2][];

	private TutorialBlinking _blinking;

	private CombatGUI _gui;
	private CombatFinder _finder;

	private bool isHidden;

	public void OnAwake(CombatGUI gui, CombatFinder finder)
	{
		_gui = gui;
		_finder = finder;
		for (int j = 0; j < 2; j++)
		{
			_blockedButtons[j] = new string[CombatSpawner.gangstersNumber];
			for (int i = 0; i < CombatSpawner.gangstersNumber; i++)
				_blockedButtons[j][i] = string.Empty;
		}
	}

	public void HideAdvice()
	{
		onlyId = -1;
		if (_blinking)
		{
			_blinking.Stop();
			DestroyImmediate(_blinking);
		}
	}

	public void HideBlinking(bool hide)
	{
		isHidden = hide;
		if (_blinking)
		{
			if (hide)
				_blinking.SetSecondColor();
			_blinking.enabled = !hide;
		}
	}

	public void ShowActionAdvice(Gangster g)
	{
		HideAdvice();
		
		TutorialBlinking tb = (TutorialBlinking)FindObjectOfType(typeof(TutorialBlinking));
		// HideAdvice has just destroyed this adviser's own blink, so any blink still found belongs
		// to something else.
		if (tb || isHidden)
			return;
		
		// Tokens are tried in order and the first visible, enabled match wins. For example, with
		// "ButtonAttack ButtonAbility" and an opponent already set, attack is skipped and ability
		// blinks.
		foreach (string adv in _advices.Split(' '))
		{
			CombatButtonView cbv = null;
			if (adv == "ButtonAbility")
				cbv = _gui.bar.buttonAbility;
			if (adv == "ButtonAttack" && g.OpponentId == -1)
				cbv = _gui.bar.buttonAttack;
			if (adv == "ButtonSupport" && g.SupportId == -1)
				cbv = _gui.bar.buttonSupport;
			if (adv == "ButtonCover" && !g.Covered && g.SupportId == -1 && g.OpponentId == -1)
				cbv = _gui.bar.buttonCover;
			if (cbv && cbv.visible && cbv.enable)
			{
				if (!cbv.GetComponent<TutorialBlinking>())
					_blinking = TutorialBlinking.Create(cbv.gameObject, Color.white, Color.grey);
				break;
			}
		}
	}

	public void ShowAttackAdvice(Gangster g)
	{
		HideAdvice();
		if (!_advices.Contains("ButtonAttack"))
			return;
		// 1 - SceneSide is the enemy side; "goodTarget" is only tried when "bestTarget" finds
		// nothing.
		int id = _finder.FindTarget(g, 1 - g.SceneSide, "bestTarget");
		if (id == -1)
			id = _finder.FindTarget(g, 1 - g.SceneSide, "goodTarget");
		if (id != -1)
			TryCreateBlinking(1 - g.SceneSide, id);
	}

	public void ShowAbilityAdvice(ActiveAction ability)
	{
		HideAdvice();
		if (!_advices.Contains("ButtonAbility"))
			return;
		int id = -1;
		int side = -1;
		if (ability.target.ToOpponent())
		{
			side = 1 - ability.target.g1.SceneSide;
			id = _finder.FindTarget(ability.target.g1, side, "lowestHP");
		}
		else if (ability.target.ToAlly())
		{
			List<Gangster> gs = new List<Gangster>(){ability.target.g1};
			side = ability.target.g1.SceneSide;
			id = _finder.FindTarget(ability.target.g1, side, gs, "highestDamage", 0);
		}
		else if (ability.target.ToDeadAlly())
		{
		}
		if (id != -1)
			TryCreateBlinking(side, id);
	}

	public void ShowSupportAdvice(Gangster g)
	{
		HideAdvice();
		if (!_advices.Contains("ButtonSupport"))
			return;
		// Skips the gangster itself and any ally already supporting someone.
		List<Gangster> igns = new List<Gangster>(){g};
		for (int i = 0; i < CombatSpawner.gangstersNumber; i++)
			if (_finder.GetGangster(g.SceneSide, i) && _finder.GetGangster(g.SceneSide, i).SupportId != -1)
				igns.Add(_finder.GetGangster(g.SceneSide, i));
		int id = _finder.FindTarget(g, g.SceneSide, igns, _advices.Contains("Weakest") ? "lowestHP" : "highestDamage", 0);
		// With "Weakest", the lowest-HP ally is kept only if it is covered; otherwise the
		// highest-damage ally is chosen.
		if (_advices.Contains("Weakest") && id != -1 && !_finder.GetGangster(g.SceneSide, id).Covered)
			id = _finder.FindTarget(g, g.SceneSide, igns, "highestDamage", 0);
		if (id != -1)
			TryCreateBlinking(g.SceneSide, id);
	}

	private void TryCreateBlinking(int side, int id)
	{
		if (!_gui.bar.gangsterGuis[side][id].transform.parent.GetComponent<TutorialBlinking>() && !isHidden)
			_blinking = TutorialBlinking.Create(_gui.bar.gangsterGuis[side][id].transform.parent.gameObject, Color.white, Color.grey);
		// Other cards are disabled even when the target card already had a blink.
		if (!isHidden && _advices.Contains("strict"))
		{
			onlyId = id;
			for (int i = 0; i < CombatSpawner.gangstersNumber; i++)
				if (i != id)
					_gui.bar.gangsterGuis[side][i].SetEnable(false);
		}
	}

	public string GetBlockedButtondForGangster(Gangster g)
	{
		return _blockedButtons[g.SceneSide][g.SceneId];
	}

	public void SetBlockedButtons(string blockedButtons)
	{
		for (int j = 0; j < 2; j++)
			for (int i = 0; i < CombatSpawner.gangstersNumber; i++)
				_blockedButtons[j][i] = blockedButtons;
	}

	public void SetBlockedButtons(string blockedButtons, int side, int id)
	{
		_blockedButtons[side][id] = blockedButtons;
	}

	public bool IsCoverBlocked()
	{
		// Only slot 0 of our side is checked.
		return _blockedButtons[CombatSpawner.ourSide][0].Contains("ButtonCover");
	}

	public bool IsAbilityBlocked()
	{
		return _blockedButtons[CombatSpawner.ourSide][0].Contains("ButtonAbility");
	}

	public void SetAdvises(string advices)
	{
		_advices = advices;
	}
}
