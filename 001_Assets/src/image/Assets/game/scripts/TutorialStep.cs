/*
 * Holds one tutorial table row as a TutorialStep and decides whether a reported function and id
 * finish it. FillFromTable copies the columns, and CanBeFinished matches the function name and
 * then the id, either directly or through IsEqualSpecial's small pattern syntax.
 */
using UnityEngine;

[System.Serializable]
public class TutorialStep : UsedForStep, IFillableFromTable
{
	public string function;
	public Vector2 offset = Vector2.zero;
	public string corner = "NONE";
	public string textParam;
	public string idParam;	
	public string selected;
	public string blinking;	
	public string highlighted;
	public string hidden;
	public bool checkPoint;
	public bool fade;
	public bool block;
    public float arrowAngle;
	public string analyticsID;

	bool IFillableFromTable.FillFromTable(Table table)
	{		
		name = table.GetValue("UID");				
		textParam = table.GetValue("Text param(locale)");
		idParam = table.GetValue("Id param");		
		selected = table.GetValue("Selected");
		highlighted = table.GetValue("Highlighted");
		hidden = table.GetValue("Hidden");		
		blinking = table.GetValue("Blinking");	
		function = table.GetValue("Function");
		// Checkpoint is read as an int, and any non-zero value marks a save point.
		checkPoint = table.GetIntValue("Checkpoint") != 0;
		fade = table.GetBoolValue("Fade");
        arrowAngle = table.GetFloatValue("Arrow angle");
		block = table.GetBoolValue("Block");
		analyticsID = table.GetValue("Analytics ID");
		
		// Empty Text offset and Corner columns reset to zero and "NONE", so refilling an object
		// does not keep old values.
		if(table.GetValue("Text offset") != string.Empty)
			offset = table.GetVector2Value("Text offset");
		else
			offset = Vector2.zero;

		if(table.GetValue("Corner") != string.Empty)
			corner = table.GetValue("Corner");
		else
			corner = "NONE";	
		
		return true;
	}
	
	public override bool CanBeFinished(string function, string id)
	{
		// The function names must match. The ids match when they are equal, when either is empty,
		// or through a pattern, so an empty Id param is finished by any id.
		return (this.function == function) && (idParam == id || IsEqualSpecial(idParam, id) || idParam == string.Empty || id == string.Empty);
	}
	
	/// <summary>
	/// Patterns are space-separated tokens. "contains X" passes when the finished id contains X,
	/// tokens such as "&lt;5" or "&gt;2" compare the finished token as a number, and any other
	/// token must match exactly. For example, "kill &gt;2" accepts "kill 3" and rejects "kill 2".
	/// </summary>
	private bool IsEqualSpecial(string stepId, string finishedId)
	{
		// parsing not required
		if((!stepId.Contains("<") && !stepId.Contains(">") && !stepId.Contains("contains")) || finishedId == string.Empty)
			return false;
		
		string[] parametrsStepId = stepId.Split(new char[]{' '});
		string[] parametrsFinished = finishedId.Split(new char[]{' '});
		
		// special contains
		if(stepId.Contains("contains") && finishedId.Contains(parametrsStepId[1]))
		{
			return true;
		}

		// spesial ids	
        for (int i = 0; i < parametrsStepId.Length; i++)
        {
            if (!parametrsStepId[i].Contains("<") && !parametrsStepId[i].Contains(">") && parametrsStepId[i] != parametrsFinished[i])
                return false;

            if (parametrsStepId[i].Contains("<") || parametrsStepId[i].Contains(">"))
            {
                float val = float.Parse(parametrsStepId[i].Substring(1));
                float valCur = float.Parse(parametrsFinished[i]);

                if (parametrsStepId[i].Contains("<") && valCur >= val)
                    return false;

                if (parametrsStepId[i].Contains(">") && valCur <= val)
                    return false;
            }
        }
			
		return true;
	}
}
