using UnityEngine;
using Zenmetor.Localization;

public class LocalizationComponent : MonoBehaviour
{
	public string textId;

	private void Awake()
	{
		UpdateText();
	}

	public void UpdateText()
	{
		SpriteText text = GetComponent<SpriteText>();
		if (text != null && !string.IsNullOrEmpty(textId))
		{
			text.Text = Strings.GetString(textId);
		}
	}
}
