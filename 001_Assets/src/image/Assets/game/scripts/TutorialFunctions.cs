/*
 * Holds the step handlers that Tutorial calls by each step's Function name through SendMessage.
 * Each handler ends its step by calling Tutorial.FinishFunctionIfExist with its own name; the
 * waiting handlers do so after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class TutorialFunctions : MonoBehaviour
{
    public TutorialGUI gui;
	
	public virtual void Awake()
	{
		gui = GetComponent<TutorialGUI>();
	}
	
	public void FinishStep()
	{
		gui.HideAll();
	}
	
	public void StartStep(TutorialStep step)
	{
		// Resets the time scale before each step's function runs, so a scale set by an earlier
		// step lasts only until the next step starts.
		Time.timeScale = 1;
		gui.StartStep(step);
	}
	
	// by trigger
	public void StartByTrigger(TutorialStep step)
	{
		Tutorial.FinishFunctionIfExist("StartByTrigger");
	}
	
	// simple wait a time
	public void WaitTime(TutorialStep step)
	{
		// An empty Id param waits zero seconds; any other value is parsed with the invariant
		// culture, so "0.5" uses a dot, and WaitForSeconds follows Time.timeScale.
		StartCoroutine(WaitTime(step.idParam == string.Empty ? 0.0f : float.Parse(step.idParam, CultureInfo.InvariantCulture)));
	}
	
	public IEnumerator WaitTime(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		Tutorial.FinishFunctionIfExist("WaitTime");		
	}

    // simple wait a frame
    public void WaitFrame(TutorialStep step)
    {
        StartCoroutine(WaitFrame());
    }

    public IEnumerator WaitFrame()
    {
        yield return new WaitForEndOfFrame();
        Tutorial.FinishFunctionIfExist("WaitFrame");
    }

    public void SetTimeScale(TutorialStep step)
    {
        Time.timeScale = float.Parse(step.idParam, CultureInfo.InvariantCulture);
        Tutorial.FinishFunctionIfExist("SetTimeScale");
    }
}
