using UnityEngine;

public class TextConcat : MonoBehaviour
{
	public SpriteText[] texts;
	public float spacing;

	public void Reposition()
	{
		float total = 0f;
		int count = 0;
		foreach (SpriteText text in texts)
		{
			if (text.gameObject.active)
			{
				total += text.TotalWidth;
				count++;
			}
		}
		total += spacing * Mathf.Max(0, count - 1);

		float x = -total / 2f;
		foreach (SpriteText text in texts)
		{
			if (text.gameObject.active)
			{
				Vector3 position = text.transform.localPosition;
				position.x = x;
				text.transform.localPosition = position;
				x += text.TotalWidth + spacing;
			}
		}
	}
}
