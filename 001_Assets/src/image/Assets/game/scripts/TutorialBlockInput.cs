/*
 * Moves a full-screen button to one of TutorialGUI's depths, either tinted as a fade or clear as
 * an input block, or parks it far back at hideDistance.
 */
using UnityEngine;

public class TutorialBlockInput : MonoBehaviour
{
	public Color fadeColor;
	
	private UIButton _button;
	
	public SpriteText debugText;
	
	private void Awake()
	{
		_button = GetComponent<UIButton>();
		debugText.Text = string.Empty;
	}
	
	private void Start()
	{
		_button.SetSize(Utils.GetFullscreenWidth(), Utils.GetFullscreenHeight());
	}
	
	public void Show(bool withFade, string reason)
	{
		Vector3 pos = Vector3.zero;
		// The fade sits at fadeDistance (250) and the plain block at blockDistance (220).
		pos.z = withFade ? TutorialGUI.fadeDistance : TutorialGUI.blockDistance;
		transform.localPosition = pos;

		debugText.Text = string.Empty;
		_button.SetColor(withFade ? fadeColor : Color.clear);
	}
	
	public void Hide()
	{
		Vector3 pos = Vector3.zero;
		pos.z = TutorialGUI.hideDistance;
		transform.localPosition = pos;

		debugText.Text = string.Empty;
	}
}
