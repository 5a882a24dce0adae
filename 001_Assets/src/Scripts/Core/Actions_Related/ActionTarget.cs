/*
 * Stores who an action is aimed at, read as a target keyword from a table row, and turns it into
 * concrete fields before the action runs. g1 is the actor. A side of -1 means a single target held
 * in g2, while any other side value selects a whole scene side with g2 null. DetermineSideAndG2
 * rebuilds these fields on each use, ApplyToNovice briefly points them at one gangster, and the
 * predicates answer questions about the keyword.
 */
using System;
using UnityEngine;

[Serializable]
public class ActionTarget : IFillableFromTable
{
	public Gangster g1;	//who makes the action
	public Gangster g2;	// to whom
	
	public int side = -1;
    public int deadSceneId = -1;
	
	/// <summary>
	/// Target keyword. It is "self" until FillFromTable replaces it.
	/// </summary>
	string _target = "self";
    public bool isLastInARow;
	
	private bool _inARowFinished = false;
    public int currentIdInARow = -1;
	
    bool IFillableFromTable.FillFromTable(Table table)
    {
        _target = table.GetValue("Target");
        return true;
    }

    public void DetermineSideAndG2()
    {
        _inARowFinished = false;

        side = -1;
        // The chosen dead ally's scene id survives only for "dead ally" targets, which
        // ResurrectAlly reads.
        if (_target != "dead ally")
            deadSceneId = -1;

        if (_target.Contains("all enemies") || _target.Contains("enemies in a row"))
        {
            g2 = null;
            // The enemy side is computed as 1 minus the actor's side.
            side = 1 - g1.SceneSide;
        }
        else if (_target.Contains("all allies") || _target.Contains("allies in a row"))
        {
            g2 = null;
            side = g1.SceneSide;
        }
        else if (_target == "self")
        {
            // For "ally", "opponent" and "dead ally", g2 is left as it was, so the caller must
            // choose that target.
            g2 = g1;
        }
    }

    public void ApplyToNovice(Gangster victeam, FunctionAction action)
    {
        // For opponent targets, g2 is set before it is saved below, so victeam remains g2 after
        // the restore.
        if (_target.Contains("opponent"))
            g2 = victeam;

        int prevSide = side;
        Gangster prevG2 = g2;
        
        // Redirects the action to this single gangster, runs the named function on
        // ActionsFunctions by SendMessage, and then restores the earlier side and g2.
        side = -1;
        g2 = victeam;

        action.actionsManager.functions.SendMessage(action.function, action);

        side = prevSide;
        g2 = prevG2;
    }
	
	public void ChangeToAll()
	{
		// After this call, HasTargetsInARow returns false until DetermineSideAndG2 clears the flag
		// again.
		_inARowFinished = true;
	}
	
	public bool NeedsTarget()
	{
        return _target == "ally" || _target == "opponent" || _target == "dead ally";
	}
	
	public bool HasEnemyTarget()
	{
        return _target == "opponent" || _target == "all enemies" || _target == "enemies in a row";
	}
	
	public bool HasTargetsInARow()
	{
        return (_target == "enemies in a row" || _target == "allies in a row") && !_inARowFinished;
	}
    public bool ToOpponent()
    {
        return _target == "opponent";
    }

    public bool ToAlly()
    {
        return _target == "ally";
    }

    public bool ToDeadAlly()
    {
        return _target == "dead ally";
    }

    public bool ToAllEnemies()
    {
        return _target == "all enemies";
    }

    public bool ToAll()
    {
        return _target == "all";
    }
}
