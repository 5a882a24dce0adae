/*
 * Places this marker at the origin of the given parent and styles it from the map's completion.
 * Completed maps shrink, darken, use icon state 1 and stop the content animation. Others use full
 * scale, white, icon state 0 and keep the content animating.
 */
using UnityEngine;

public class DistrictStatus : MonoBehaviour 
{
	
	public enum STATUS
	{
		IN_PROGRESS = 0,
		NEXT,
		LOCKED,
		SPECIAL
	};
	
	public SlicedSprite imageIcon;
	public SlicedSprite imageBack;
	public Transform content;
	
	Vector3 SCALE_DONE = new Vector3(0.8f, 0.8f, 0.8f);
	Vector3 SCALE_PROGRESS = Vector3.one;
	Vector3 SCALE_CONTENT_DONE = new Vector3(0.75f, 0.75f, 0.75f);
	Vector3 SCALE_CONTENT_PROGRESS = Vector3.one;
	Color COLOR_DONE = new Color(0.2f, 0.2f, 0.2f, 0.6f);
	Color COLOR_PROGRESS = Color.white;

    public void SetData(Transform parent, CardMap map)
    {
		Utils.SetParent(transform, parent);
		transform.localPosition = Vector3.zero;
		
		if(map.isCompleted)
		{
			imageBack.transform.localScale = SCALE_DONE;
			imageBack.Color = COLOR_DONE;
			
			imageIcon.SetState(1);
			
			content.localScale = SCALE_CONTENT_DONE;
			content.animation.Stop();
		}
		else
		{
			imageBack.transform.localScale = SCALE_PROGRESS;
			imageBack.Color = COLOR_PROGRESS;
		
			imageIcon.SetState(0);
			
			content.localScale = SCALE_CONTENT_PROGRESS;
			content.animation.Play();
		}
    }
}
