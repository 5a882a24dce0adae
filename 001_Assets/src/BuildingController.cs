/*
 * Updates a building's map marker from its house card and building data. The icon state follows
 * the card status, except that an unlocked card whose current combat has enemy initiative uses
 * state 3. Locked cards are dimmed and hide the description panel. Other cards show energy, wave
 * count and an optional extra line, and only unlocked cards play the pulse animations.
 */
using UnityEngine;
using Zenmetor.Localization;

public class BuildingController : MonoBehaviour
{		
	public GameObject geometry;
    public Transform pvtIconAnim;
    public Transform pvtInfo;
	public SlicedSprite imageBack;
	public SlicedSprite imageIcon;
	public SpriteText textEnergy;
    public SpriteText textWaves;
	public UIButton button;
    public GameObject pvtDesc;
	public SlicedTensileSprite imageDescBackLeft;
	public SlicedTensileSprite imageDescBackRight;
	
	private Color COLOR_LOCKED = new Color(1.0f, 1.0f, 1.0f, 0.6f);
	private Vector3 SCALE_CONTENT_DONE = new Vector3(0.8f, 0.8f, 0.8f);
	private Vector3 SCALE_CONTENT_PROGRESS = Vector3.one;
	
    public void SetData(CardHouse card, DataBuilding data)
	{
		DataCombat combat = card.GetCurrentCombat();
		if(card.status == CardHouse.STATUS.UNLOCKED && combat.enemyInitiative)
		{
			imageIcon.SetState(3);
		}
		else
		{
			// The status's integer value is used directly as the sprite state index.
			imageIcon.SetState((int)card.status);
		}
		if(card.status == CardHouse.STATUS.DONE)
		{
			imageBack.transform.localScale = SCALE_CONTENT_DONE;
		}
		else 
		{
			imageBack.transform.localScale = SCALE_CONTENT_PROGRESS;
		}

        if (card.status == CardHouse.STATUS.LOCKED)
        {
            imageBack.Color = COLOR_LOCKED;
            imageIcon.Color = COLOR_LOCKED;
            pvtDesc.SetActiveRecursively(false);
        }
        else
        {
            imageBack.Color = Color.white;
            imageIcon.Color = Color.white;
            // Energy text is a fixed glyph followed by the combat's energy value.
            textEnergy.Text = string.Format("{0}{1}", '\u0465', combat.energy);
			string combatText = "\n" + Strings.GetStringFormat("IDS_TEXTS_MAP_WAVES_NUMBER", combat.waveNumber);
			// An extra line, either the description or positive LB points, makes the panels 24
			// tall and moves the energy text to placer position 0. Without one, the panels are 17
			// tall and the energy text keeps its initial position.
			if(string.IsNullOrEmpty(data.description))
			{
				int lbPoints = card.GetLBPoints();
				if(lbPoints > 0)
				{
					textEnergy.GetComponent<MultiPlacer>().SetPosition(0);
					imageDescBackLeft.SetHeight(24);
					imageDescBackRight.SetHeight(24);					
					combatText = string.Format("{0}\n{1}", Utils.ToStringLP(lbPoints), combatText);
				}
				else
				{
					textEnergy.GetComponent<MultiPlacer>().SetInitPosition();
					imageDescBackLeft.SetHeight(17);
					imageDescBackRight.SetHeight(17);
				}
			}
			else
			{
				textEnergy.GetComponent<MultiPlacer>().SetPosition(0);
				imageDescBackLeft.SetHeight(24);
				imageDescBackRight.SetHeight(24);
				// The description is a localization key, resolved before the waves line.
				combatText = Strings.GetString(data.description) + '\n' + combatText;
			}
    
            textWaves.Text = combatText;

            pvtDesc.SetActiveRecursively(true);
        }
        imageBack.gameObject.SetActiveRecursively(true);

        if (card.status == CardHouse.STATUS.UNLOCKED)
        {
            imageBack.animation.Play();
            imageIcon.animation.Play();
        }
        else
        {
            imageBack.animation.Stop();
            imageIcon.animation.Stop();
        }
    }
}
