/*
 * Runs the tutorial as a table-driven step machine. One static instance is created from the
 * "Tutorial" resource prefab by SyncWithSave or StartTriggerPart, and it walks the rows of the
 * "Tutorial.xls" page chosen by the static _page. Each step start first hides the previous GUI
 * through TutorialFunctions, then calls the step's Function column by name. Those handlers, along
 * with TutorialGUI and TutorialProgressItem, later call FinishFunctionIfExist to move on. The
 * profile's Tutorialstep field is the save point: checkpoint steps write it, the last step clears
 * it, and only an empty value lets a triggered part begin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial : StepMachine
{		
	TutorialFunctions functions;
	
	/// <summary>
	/// Static so that the page chosen by SyncWithSave or StartTriggerPart is still what GetPage
	/// returns when the new instance wakes.
	/// </summary>
	private static int _page = 0;

    protected static Tutorial _instance;
    /// <summary>
    /// Nothing in this class sets it back to false once the last step has run.
    /// </summary>
    private static bool completed = false;
	private static bool started = false;    
	
	protected override string GetTableName()
	{
		return "Tutorial.xls";
	}
	
	protected override int GetPage()
	{	
		return _page;
	}
	
	protected override void Awake()
	{
		functions = GetComponent<TutorialFunctions>();	
		// Gives _currentStep a TutorialStep before base.Awake runs, because every cast below
		// depends on it being that type.
		_currentStep = new TutorialStep();
		started = true;
		base.Awake();
	}

	/// <summary>
	/// Waits until the end of the frame before starting the step, rather than starting it inside
	/// the call that created the prefab; callers run this with StartCoroutine on the new instance.
	/// </summary>
	protected IEnumerator WaitFrameAndStartStep(string stepId)
	{
		yield return new WaitForEndOfFrame();
		StartStep(stepId);
	}
	
	protected override void StartStep(string stepId)
	{
		// An unknown step ID restarts from the UID of table row 1 and returns, so nothing below
		// runs for the unknown ID.
		if(!IsStep(stepId))
		{
			StartStep(table.FindRow(1).GetValue("UID"));
			return;
		}

		// Sends the analytics ID held by _currentStep on entry, before base.StartStep is called.
		GameAnalytics.TutorialEventCompleted((_currentStep as TutorialStep).analyticsID, GameManager.instance.profile.level);

		// Clears the previous step's screen, tip, overlays, blinking and moved depths before the
		// new step shows its own.
		functions.FinishStep();
		base.StartStep(stepId);
		functions.StartStep(_currentStep as TutorialStep);
		// SendMessage reaches TutorialFunctions and its sibling components, such as TutorialGUI's
		// ShowScreen, on the same GameObject; a name nobody implements is ignored because of
		// DontRequireReceiver.
		functions.SendMessage((_currentStep as TutorialStep).function, _currentStep, SendMessageOptions.DontRequireReceiver);
	
        Bot.ReactionIfPlanned( "WaitTutorialStep", stepId );
	}
	
	private void SaveGame()
	{
		GameManager.instance.profile.Tutorialstep = _currentStep.name;
		GameManager.instance.SaveProgress();
	}
	
    /// <summary>
    /// Returns true when no Tutorial has ever woken, so callers treat a tutorial that never started
    /// as done.
    /// </summary>
    public static bool Completed() { return started ? completed : true; }

	public static bool Started ()	{  return started; }
	
	/// <summary>
	/// Does the ending work as well as answering: once base reports the last step, it marks
	/// completion, sends the end analytics and tracking, clears the saved step, saves at once and
	/// destroys the instance.
	/// </summary>
	protected override bool IsLastStep()
	{
		if(!base.IsLastStep())
			return false;
		
		completed = true;
		
		GameAnalytics.TutorialEventCompleted((_currentStep as TutorialStep).analyticsID, GameManager.instance.profile.level);
		GameAnalytics.TutorialCompleted();
		GameManager.instance.ShowPlayhaven("tutorial_end", false);
		AStats.MobileAppTracking.TrackAction("tutorial_complete");

		// An empty saved step means no tutorial is pending, so SyncWithSave creates nothing and
		// StartTriggerPart may start a part.
		GameManager.instance.profile.Tutorialstep = string.Empty;
		GameManager.instance.SaveProgressImmediately();

		DestroyInstance();
		return true;
	}
	
	/// <summary>
	/// Always returns false; its only effect is saving on checkpoint steps.
	/// </summary>
	protected override bool IsSpecialStep()
	{
		if((_currentStep as TutorialStep).checkPoint)
		{
			SaveGame();
		}
		
		return false;
	}
	
    // get step name
	public static string GetStepName()
	{
		if (_instance)
            return _instance._currentStep.name;

        return string.Empty;
	}

    // scroll back to function if exist in current tutorial part
    public static void ScrollBackToFunctionIfExist(string function)
    {
        if (_instance)
            _instance.ScrollBackToStep("Function", function);
    }

    // scroll to function if exist in current tutorial part
    public static bool ScrollToFunctionIfExist(string function)
    {
        if (_instance)
            return _instance.ScrollToStep("Function", function);
        return false;
    }

    // find step in current part
    public static List<TutorialStep> FindStepsWithFunction(string function)
    {
        List<TutorialStep> steps = new List<TutorialStep>();

        if (_instance)
        {
            // Scans rows from 0 up to GetSignificantRowsNumber of the current page's table and
            // builds a fresh TutorialStep for each match; TutorialGUI uses this to lay out one
            // progress item per "ShowProgress" row.
            for (int i = 0; i < _instance.table.GetSignificantRowsNumber(); i++)
            {
                Table row = _instance.table.FindRow(i);
                if (row.GetValue("Function") == function)
                {
                    TutorialStep step = new TutorialStep();
                    ((IFillableFromTable)step).FillFromTable(row);
                    steps.Add(step);
                }
            }
        }
        
        return steps;
    }
                      
    // scroll to step with given uid
    public static void ScrollToStep(string uid)
    {
        if (_instance)
            _instance.ScrollToStep("UID", uid);
    }

	// finish current step if it waits for the function
	public static void FinishFunctionIfExist(string function)
	{
		FinishFunctionIfExist(function, string.Empty);
	}

	public static void FinishFunctionIfExist(string function, string id)
    {
		if (_instance)
            _instance.TryFinishStep( function, id );
	}

    // destroy instance - no tutorial
    public static void DestroyInstance()
    {
		// Unity's Destroy takes effect at the end of the frame, so the static reference is cleared
		// at once to keep the static helpers away from the dying instance.
		if (_instance)
        {
            _instance.functions.FinishStep();
            Destroy (_instance.gameObject);
            _instance = null;
        }
    }

	// sync current tutorial task with save
	public static void SyncWithSave()
	{
        DestroyInstance();

        string syncStep = GameManager.instance.profile.Tutorialstep;
        if (syncStep != string.Empty)
        {
            // Every page is checked and the last page holding the saved step wins. For example, a
            // step found on pages 0 and 2 sets _page to 2, and if no page holds it _page keeps its
            // earlier value.
            for (int i = 0; i < GameManager.instance.config.GetTablesNumber("Tutorial.xls"); i++)
            {
                if (GameManager.instance.config.FindTable("Tutorial.xls", i).FindRow( GameManager.instance.profile.Tutorialstep ) != null)
                    _page = i;
            }

            Tutorial prefab = (Resources.Load("Tutorial") as GameObject).GetComponent<Tutorial>();
            _instance = Instantiate( prefab ) as Tutorial;
            _instance.StartCoroutine(_instance.WaitFrameAndStartStep( syncStep ));
        }
	}

    public static void StartTriggerPart(int page)
    {
        // A part starts only when no step is saved and Bot.instance is null; saving first stores
        // progress as it was before the part began.
        if (GameManager.instance.profile.Tutorialstep == string.Empty && Bot.instance == null)
        {
            GameManager.instance.SaveProgress();
            
            _page = page;
            Tutorial prefab = (Resources.Load("Tutorial") as GameObject).GetComponent<Tutorial>();
            _instance = Instantiate(prefab) as Tutorial;
            _instance.StartCoroutine(_instance.WaitFrameAndStartStep("StepStartByTrigger"));
            // Stores lastStepName as the saved step; while that name is non-empty, the check above
            // refuses any other trigger part.
            GameManager.instance.profile.Tutorialstep = _instance.lastStepName;
        }
    }

    public static void TriggerStartEvolvePart(CardGangster card)
    {
        // Starts page 1 once the card is at max level, CantEvolveNever() is false and the
        // profile's TutorialEvolveMaterial is empty.
        if (card.HasLevelMax() && !card.CantEvolveNever() && GameManager.instance.profile.TutorialEvolveMaterial == string.Empty)
        {
            StartTriggerPart(1);
        }
    }
    
    public static void TriggerStartInitiativePart(CardHouse card)
    {
        // Starts page 2 only if initiative has not yet been explained and the card's current
        // combat has enemyInitiative set.
        if (!GameManager.instance.profile.TutorialInitiativeExplained)
        {
			DataCombat combat = (DataCombat)GameManager.instance.database[card.GetCurrentCombat().id];

			if (combat.enemyInitiative)
			{
				StartTriggerPart(2);
			}
        }
    }    
}
