/*
 * Tutorial popup with localized text on a sliced background and an optional arrow sprite pointing
 * at a named scene object. Show localizes the key, activates the window and sizes the background
 * to the text. It then places the window either at a plain offset or beside the target on the
 * chosen side, with the arrow rotated toward it. The static isActive flag is set by Show and
 * cleared by Hide. Awake calls Hide so windows start hidden.
 */
using UnityEngine;

public class TutorialWindowBase : MonoBehaviour 
{
	public SpriteText text;
	public SlicedSprite back;
	public SlicedSprite imageCorner;
	
	protected const float CORNER_OFFSET_X = 5.05f; 		//Отступы стрелки от left/right/bottom/top
	protected const float CORNER_OFFSET_Y = 5.2f;
	protected const float TARGET_OFFSET = 20;		//Отступ от target
	protected const float FRAME_SIZE = 15;          // Добавка к размерам back
	
	public enum CornerPos : int
	{
		NONE = 0,
		LEFT = 1,
		TOP = 2,
		RIGHT = 3,
		BOTTOM = 4,
	};
	
	public static bool isActive = false;

	private void Awake()
	{
		Hide();
	}

	public virtual float GetHeight()
	{
		// x is the side margin between background and text width, and the same margin is added
		// above and below. Example: back 300, text max 260 and text height 50 give 50 + 40 = 90;
		// the result never drops below 30.
		float x = (back.width - text.maxWidth)/2;
		return Mathf.Max(30, text.UnclippedTopLeft.y - text.UnclippedBottomRight.y + x*2);
	}

	public virtual void Show(string textParam, string target, CornerPos cornerPos, Vector2 offset)
	{
		AudioManager.Play("SoundPopUpOpening");

		textParam = Zenmetor.Localization.Strings.GetString(textParam);
		text.Text = textParam;
		gameObject.SetActiveRecursively(true);
		isActive = true;
		//--------------------------------
		back.SetHeight(GetHeight());
		//--------------------------------		
		GameObject targetObject = GameObject.Find(target);
		// z comes from TutorialGUI.blockDistance minus 10 in every case; only x and y follow the
		// target.
		Vector3 newLocalPosition = new Vector3(0f,0f,(TutorialGUI.blockDistance-10));
		
		// A missing target is treated like NONE: the window sits at the offset itself and the
		// arrow is hidden.
		if(targetObject == null || cornerPos == CornerPos.NONE)
		{
			cornerPos = CornerPos.NONE;
			newLocalPosition = newLocalPosition + new Vector3(offset.x,offset.y,0f);
			transform.position = newLocalPosition;
		}
		else
		{
			Vector3 targetPos = targetObject.transform.position;
			Vector3 cornerImageRotation = Vector3.zero;
			Vector3 cornerImagePos = new Vector3(0f, 0f, -3);

			switch(cornerPos)
			{
				case CornerPos.LEFT:
					// The window sits to the right of the target by TARGET_OFFSET plus half its
					// width, with the arrow on its left edge. Example: target x 100, width 200 and
					// no offset give x 220.
					newLocalPosition.x = targetPos.x + TARGET_OFFSET + back.width*0.5f + offset.x;
					newLocalPosition.y = targetPos.y + offset.y;
					cornerImageRotation.z = 0;
					cornerImagePos.x = CORNER_OFFSET_X - back.width*0.5f;
					// The arrow y is the negated offset, clamped to stay FRAME_SIZE inside the top
					// and bottom edges, so it keeps pointing at the target when the window is
					// shifted.
					cornerImagePos.y = Mathf.Clamp(-offset.y, -back.height*0.5f+FRAME_SIZE, back.height*0.5f-FRAME_SIZE);
					break;
				case CornerPos.RIGHT:
					newLocalPosition.x = targetPos.x - TARGET_OFFSET - back.width*0.5f + offset.x;
					newLocalPosition.y = targetPos.y + offset.y;
					cornerImageRotation.z = 180;
					cornerImagePos.x = -CORNER_OFFSET_X + back.width*0.5f;
					cornerImagePos.y = Mathf.Clamp(-offset.y, -back.height*0.5f+FRAME_SIZE, back.height*0.5f-FRAME_SIZE);
					break;
				case CornerPos.TOP:
					// TOP places the window below the target, with the arrow on its top edge
					// rotated -90.
					newLocalPosition.x = targetPos.x + offset.x;
					newLocalPosition.y = targetPos.y - TARGET_OFFSET - back.height*0.5f + offset.y;
					cornerImageRotation.z = -90;
					cornerImagePos.x = 0;
					cornerImagePos.y = -CORNER_OFFSET_Y + back.height*0.5f;


					break;
				case CornerPos.BOTTOM:
					newLocalPosition.x = targetPos.x + offset.x;
					newLocalPosition.y = targetPos.y + TARGET_OFFSET + back.height*0.5f + offset.y;
					cornerImageRotation.z = 90;
					cornerImagePos.x = 0;
					cornerImagePos.y = CORNER_OFFSET_Y - back.height*0.5f;
					break;
			}
			
			transform.position = newLocalPosition;
			imageCorner.transform.localPosition = cornerImagePos;
			imageCorner.transform.eulerAngles = cornerImageRotation;
		}                		
		
		// The arrow shows only when a side placement was used.
		imageCorner.gameObject.SetActiveRecursively(cornerPos != CornerPos.NONE);
	}
	
	public virtual void Hide()
	{
		gameObject.SetActiveRecursively(false);
		isActive = false;
	}
}
