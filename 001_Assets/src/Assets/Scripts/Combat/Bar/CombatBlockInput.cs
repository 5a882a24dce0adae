/*
 * Stretches the attached UIButton to cover the full screen and clears its debug text.
 */
using UnityEngine;

public class CombatBlockInput : MonoBehaviour {
	public SpriteText debugText;

	private void Start() {
		GetComponent<UIButton>().SetSize(Utils.GetFullscreenWidth(), Utils.GetFullscreenHeight());
		debugText.Text = string.Empty;
	}
}
