/*
 * Builds and drives the tutorial's on-screen parts. Start creates the screen, the tip and the
 * progress bar, and the Show handlers, called by name for each step, fill them from the
 * TutorialStep. Emphasis works through depth: highlighted objects are moved in z next to the fade
 * or block overlay, a hidden object is sent to hideDistance, and listed objects are given a
 * TutorialBlinking. Every change records what it replaced, so HideAll, which runs before each new
 * step, can undo it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialGUI : MonoBehaviour
{
    /// <summary>
    /// Overlay depths on the z axis; highlighted objects are placed one unit below the fade or
    /// block depth, at 249 or 219.
    /// </summary>
    public static float hideDistance = -1100.0f;
    public static float fadeDistance = 250f;
    public static float blockDistance = 220f;

	public TutorialScreen screenPrefab;
	public TutorialProgressItem progressItemPrefab;
    public GameObject progressBarPrefab;
	public TutorialTip tipPrefab;
	
	public TutorialBlockInput block;	
	public TutorialBlockInput fade;
    
    private TutorialScreen _screen;
	private TutorialTip _tip;
	
	private TutorialProgressItem[] _progressItems;
    private GameObject _progressBar;
    
    private List<TutorialBlinking> _blinkings = new List<TutorialBlinking>();
    /// <summary>
    /// Maps each moved transform to the z it had before highlighting, so HideAll can put it back.
    /// </summary>
    private Dictionary<Transform, float> _originalPositions = new Dictionary<Transform, float>();
    private GameObject _hiddenObject;
	private float _hiddenObjectOriginalZ;
	private string _progressCounter = string.Empty;

	public AnimationClip selectionAnimation;

    public void Start()
    {
        _screen = Instantiate(screenPrefab) as TutorialScreen;
        _screen.transform.parent = transform;

		_tip = Instantiate(tipPrefab) as TutorialTip;
		_tip.transform.parent = transform;

        _progressBar = Instantiate( progressBarPrefab ) as GameObject;
        _progressBar.transform.parent = transform;

        // Creates one progress item per "ShowProgress" row of the current page. With 5 rows, the
        // indices i-(5-1)/2 run from -2 to 2, which places the items at x -80 to 80 with
        // TutorialProgressItem's 40-unit spacing.
        List<TutorialStep> items = Tutorial.FindStepsWithFunction("ShowProgress");
		_progressItems = new TutorialProgressItem[items.Count];

        for(int i = 0; i < items.Count; ++i)
        {
            _progressItems[i] = Instantiate(progressItemPrefab) as TutorialProgressItem;
            _progressItems[i].SetData(items[i], i-(items.Count-1)/2f);
            _progressItems[i].transform.parent = _progressBar.transform;
            _progressItems[i].name = items[i].name;
        }
        
        // Moving the bar also carries the items already parented to it to the block depth.
        _progressBar.transform.position = Vector3.forward * blockDistance;

		_progressBar.gameObject.SetActiveRecursively(false);
    }
    
    public void HideAll()
    {
        _screen.Hide();
		_tip.Hide();

        block.Hide();
		fade.Hide();
		
		_progressBar.gameObject.SetActiveRecursively(false);
        
        foreach (var item in _blinkings)
        {
			if(item == null)
			{
				continue;
			}
			
			item.Stop();
			// DestroyImmediate removes the component within the same frame. This matters because
			// BlinkObjects skips objects that already hold a TutorialBlinking, so the next step
			// can attach a fresh one.
			DestroyImmediate(item);
        }

        _blinkings.Clear();

		if (_hiddenObject)
		{
			Vector3 pos = _hiddenObject.transform.position;
            pos.z = _hiddenObjectOriginalZ;
            _hiddenObject.transform.position = pos;
			_hiddenObject = null;
		}
		
		// Null keys are skipped because a highlighted object may have been destroyed after it was
		// moved.
		foreach (Transform t in _originalPositions.Keys)
		{
			if(t == null)
			{
				continue;
			}
			
		    Vector3 pos = t.position;
    		pos.z = _originalPositions[t];
    		t.position = pos;
		}

		_originalPositions.Clear();
    }
	
	private void HighLightObjects(string highlightObjects, float z)
	{
		// Clears the recorded depths, so this relies on HideAll having restored them first.
		_originalPositions.Clear();
		
		if(highlightObjects == string.Empty)
		{
			return;
		}

		// Names are separated by single spaces, and names that Find cannot resolve are skipped. A
		// name listed twice makes Dictionary.Add throw, because its transform is already a key.
		string[] o = highlightObjects.Split(new char[] { ' ' });
        for (int n = 0; n < o.Length; n++)
        {
            GameObject obj = GameObject.Find(o[n]);
            if (obj == null)
                continue;

            Vector3 pos = GameObject.Find(o[n]).transform.position;
			_originalPositions.Add(obj.transform, pos.z);
            pos.z = z;
            GameObject.Find(o[n]).transform.position = pos;
        }
	}
	
    private void BlinkObjects(string blinkingObjects)
    {
        if (blinkingObjects == string.Empty)
        {
            return;
        }

        string[] b = blinkingObjects.Split(new char[] { ' ' });
        for (int n = 0; n < b.Length; n++)
        {
            GameObject blinking = GameObject.Find(b[n]);
            // Objects that are already blinking are skipped so their materials are not recorded
            // twice.
            if (blinking == null || blinking.GetComponent<TutorialBlinking>())
				continue;
            
			_blinkings.Add(TutorialBlinking.Create(blinking, Color.white, Color.grey));
			
			// Only objects on the "UI" layer also get the scaling animation.
			if (blinking.layer == LayerMask.NameToLayer("UI"))
			    _blinkings[_blinkings.Count - 1].StartScalingAnimation(selectionAnimation);
        }
    }
    
    public void StartStep(TutorialStep step)
    {
		if (step.block)
		{
			block.Show(false, "ShowScreen");
		}

		if (step.fade)
		{
			fade.Show(true, "ShowScreen");
		}
    }

    public void SetProgressCounter(int current, int max)
    {
        SpriteText text = null;
        // The counter goes on whichever window is active, checking the screen first; if neither is
        // active, nothing is written.
        if (_screen.gameObject.active)
            text = _screen.text;
        else
        if (_tip.gameObject.active)
            text = _tip.text;
        else
            return;

		// Removes the counter added last time before appending the new one, so for (2, 3) the text
		// "Collect\n1/3" becomes "Collect\n2/3".
		if(_progressCounter != string.Empty && text.Text.EndsWith(_progressCounter))
			text.Text = text.Text.Substring(0, text.Text.Length - _progressCounter.Length);
		
		_progressCounter = "\n" + current + "/" + max;
		text.Text += _progressCounter;
    }
    
    public void ShowProgressVisual(TutorialStep step)
    {
        bool wasComplete = true;
        _progressBar.gameObject.SetActiveRecursively(true);

        // Items before the step's item are COMPLETED, the matching item is JUST_COMPLETED and
        // later items are LOCKED. With 4 items and the step at index 1, the states are COMPLETED,
        // JUST_COMPLETED, LOCKED, LOCKED; indices 2 and 3 are flagged as penultimate and last.
        for (int i = 0; i < _progressItems.Length; i++)
        {
            _progressItems[i].Show(_progressItems[i].name == step.name ? TutorialProgressItem.State.JUST_COMPLETED : (wasComplete ? TutorialProgressItem.State.COMPLETED : TutorialProgressItem.State.LOCKED), i == (_progressItems.Length - 2), i == (_progressItems.Length - 1));

            if (_progressItems[i].name == step.name)
            {
                wasComplete = false;

				// When the current item is one of the last two, the last item's title shows the
				// localized completion text.
				if(i == (_progressItems.Length - 1) || i == (_progressItems.Length - 2))
				{
					_progressItems[_progressItems.Length - 1].textTitle.Text = Zenmetor.Localization.Strings.GetString("IDS_TEXTS_TUTORIAL_COMPLETE");
				}
            }
        }
    }
    
    public void ShowScreenOrTipVisual(TutorialStep step)
    {
        // Chooses between tip and screen by whether one object named exactly by Highlighted
        // exists. It then rewrites step.function so that CanBeFinished matches a later
        // FinishFunctionIfExist that uses that name.
        if (GameObject.Find(step.highlighted))
        {
            //show tip
            step.function = "ShowTip";
            ShowTip(step);
        }
        else
        {
            // show screen
            step.function = "ShowScreen";
            ShowScreen(step);
        }
    }
    
    public void ShowScreen(TutorialStep step)
    {
        // Fallbacks: Selected takes the first Blinking name, or else Highlighted when it holds a
        // single name; Blinking then falls back to Selected.
        if (step.selected == string.Empty)
            step.selected = step.blinking.Split(new char[] { ' ' })[0];
        
        if(step.selected == string.Empty && step.highlighted.Contains(" ") == false)
			step.selected = step.highlighted.Split(new char[] { ' ' })[0];

		if (step.blinking == string.Empty && step.selected != string.Empty)
			step.blinking = step.selected;
		
        // Enum.Parse throws unless Corner names a CornerPos member; TutorialStep turns an empty
        // Corner column into "NONE".
        TutorialWindowBase.CornerPos pos = (TutorialWindowBase.CornerPos)System.Enum.Parse(typeof(TutorialWindowBase.CornerPos), step.corner);

		string texture = string.Empty;
		string buttonText = "IDS_TEXTS_BTN_NEXT";

        string[] pars = step.idParam.Split(new char[] { ' ' });
        
        // A token containing IDS_TEXTS picks the button label and any other token picks the
        // texture resource, with later tokens winning. An empty Id param yields one empty token
        // and therefore no texture.
        for(int i = 0; i < pars.Length; ++i)
        {
            if(pars[i].Contains("IDS_TEXTS"))
                buttonText = pars[i];
            else
                texture = pars[i];
        }
            
		_screen.Show(
			step.textParam,            
			step.selected,
			pos, 
			step.offset,
			texture != string.Empty ? Resources.Load(texture) as Texture2D : null);
		
        _screen.nextButton.GetComponent<SlicedButtonView>().SetText(Zenmetor.Localization.Strings.GetString(buttonText));
        
        // Screens place their highlights at 249, one unit from the fade overlay's 250.
        HighLightObjects(step.highlighted, fadeDistance - 1.0f);
        BlinkObjects(step.blinking);
    }
    
    public void ShowTip(TutorialStep step)
    {
        if (step.selected == string.Empty)
            step.selected = step.blinking.Split(new char[] { ' ' })[0];
        
        if(step.selected == string.Empty && step.highlighted.Contains(" ") == false)
			step.selected = step.highlighted.Split(new char[] { ' ' })[0];
        
		if(step.blinking == string.Empty && step.selected != string.Empty)
			step.blinking = step.selected;
        
        TutorialWindowBase.CornerPos pos = (TutorialWindowBase.CornerPos)System.Enum.Parse(typeof(TutorialWindowBase.CornerPos), step.corner);

		_tip.Show(step.textParam, step.selected, pos, step.offset);

        // The close button is shown only when the step does not block input.
        _tip.closeButton.gameObject.SetActiveRecursively(!step.block && _tip.gameObject.active);

		HighLightObjects(step.highlighted, blockDistance - 1.0f);

        BlinkObjects(step.blinking);

        // Only one hidden object is tracked; its z is saved here and restored in HideAll.
        if (step.hidden != string.Empty)
        {
            _hiddenObject = GameObject.Find(step.hidden);
            if (_hiddenObject)
            {
				Vector3 pos1 = _hiddenObject.transform.position;
				_hiddenObjectOriginalZ = pos1.z;
                pos1.z = TutorialGUI.hideDistance;
                _hiddenObject.transform.position = pos1;
            }
        }
    }
    
    public void ShowPausedScreen(TutorialStep step)
    {
        // Pauses the game; the next step's TutorialFunctions.StartStep sets the scale back to 1.
        Time.timeScale = 0;
        ShowScreen(step);
        // Set after ShowScreen so the step is finished under the "ShowScreen" name, as it is after
        // ShowScreenOrTipVisual.
        step.function = "ShowScreen";
    }
}
