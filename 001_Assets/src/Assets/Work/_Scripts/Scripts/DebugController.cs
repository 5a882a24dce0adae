/*
 * Debug screen that shows the screen DPI and the UI camera's drag threshold, and switches the game
 * to the district map state when the back button is tapped.
 */
using UnityEngine;

public class DebugController : MonoBehaviour
{
    public UIButton buttonBack, buttonF1;
    public SpriteText textDPI;

    void Start()
    {
        buttonBack.SetInputDelegate(OnGoToBack);
        buttonF1.SetInputDelegate(OnF1);
        textDPI.Text = "DPI: " + Screen.dpi.ToString() + " " + GameObject.Find("UICamera").GetComponent<UIManager>().dragThreshold;
    }

    void OnGoToBack(ref POINTER_INFO inf)
    {
        if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
            GameManager.instance.GoToState(GameManager.State.MAP_DISTRICT);
    }

    void OnF1(ref POINTER_INFO inf)
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
