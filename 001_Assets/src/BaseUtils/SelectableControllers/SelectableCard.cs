/*
 * Plain data holder for a card in a selectable list: its selection flag, index, tint, title,
 * partner and extra text.
 */
using UnityEngine;

public class SelectableCard 
{
	public bool selected;
	public int index;
	public Card card;
	public bool colored;
	public Color blendColor;
	public string title;
	public CoopPartner friend;
	public string addInfo;

	/// <summary>
	/// Shared tint presets. INACTIVE dims to a quarter brightness, and FOR_HIRE is white at half
	/// alpha.
	/// </summary>
	public static Color COLOR_CARD_ACTIVE = Color.white;
	public static Color COLOR_CARD_INACTIVE = new Color(0.25f, 0.25f, 0.25f ,1);
	public static Color COLOR_CARD_FOR_HIRE = new Color(1f, 1f, 1f, 0.5f);
	public static Color COLOR_CARD_SELF_ACTIVE = new Color(0.55f, 0.55f, 0.55f, 1);

	/// <summary>
	/// Constructors that take a blendColor set colored to true. The others use COLOR_CARD_ACTIVE
	/// with colored false. When addInfo is omitted it becomes an empty string.
	/// </summary>
	public SelectableCard(Card card, Color blendColor, string addInfo)
	{
		this.card = card;
		selected = false;
		this.blendColor = blendColor;
		this.colored = true;
		this.addInfo = addInfo;
    }


	public SelectableCard(Card card, string addInfo)
	{
		this.card = card;
		selected = false;
		blendColor = COLOR_CARD_ACTIVE;
        colored = false;
		this.addInfo = addInfo;
	}

	public SelectableCard(Card card, Color blendColor)
	{
		this.card = card;
		selected = false;
		this.blendColor = blendColor;
		this.colored = true;
		this.addInfo = string.Empty;
	}

	public SelectableCard(Card card)
	{
		this.card = card;
		selected = false;
		blendColor = COLOR_CARD_ACTIVE;
		colored = false;
		this.addInfo = string.Empty;
	}
}
