/*
 * Puts the bonus into the text's own format placeholder, which replaces the template text.
 */
using UnityEngine;

/// <summary>
/// Card partner.
/// </summary>
public class CardPartner : MonoBehaviour 
{
	public SpriteText textSocialReward;

	public void SetData(int bonus)
	{
		textSocialReward.Text = string.Format(textSocialReward.Text, bonus);
	}
}
