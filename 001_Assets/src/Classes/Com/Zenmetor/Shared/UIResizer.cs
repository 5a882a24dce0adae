/*
 * Fits a SpriteRoot to the UI camera's width, height or both, minus the edge offsets. It runs once
 * at Start and then removes itself; Update re-runs it only while the application is not playing.
 */
using UnityEngine;

public class UIResizer : MonoBehaviour{
	public enum RESIZE_TYPE{
		TILE,
		STRETCH,
	}

	public enum ORIENTATION{
		HORIZONTAL,
		VERTICAL,
		BOTH,
	}
	
	public float offsetLeft = 0;
	public float offsetRight = 0;
	public float offsetTop = 0;
	public float offsetBottom = 0;
	public RESIZE_TYPE resizeType = RESIZE_TYPE.STRETCH;
	public ORIENTATION orientation = ORIENTATION.BOTH;


	void Start (){
		UpdateSize();
	}

	public void UpdateSize(){
		float width = Utils.GetUICameraWidth() - (offsetRight + offsetLeft);
		float height = Utils.GetUICameraHeight() - (offsetTop + offsetBottom);
		bool isHorizotal = orientation == ORIENTATION.HORIZONTAL || orientation == ORIENTATION.BOTH;
		bool isVertical = orientation == ORIENTATION.VERTICAL || orientation == ORIENTATION.BOTH;
		
		SpriteRoot sprite = GetComponent<SpriteRoot>();
		if(sprite != null){
			float spriteWidth = isHorizotal ? width : sprite.width;
			float spriteHeight = isVertical ? height : sprite.height;
			
			if(resizeType == RESIZE_TYPE.TILE){
				Vector2 scale;
				scale = new Vector2();
				// The scale is taken against the size before SetSize, so tiling repeats the
				// texture, e.g. a width of 100 stretched to 400 gives an x scale of 4.
				scale.x = spriteWidth / sprite.width;
				scale.y = spriteHeight / sprite.height;
				
				Material mat = sprite.GetComponent<Renderer>().material;
				mat.mainTextureScale = scale;
			}
			
			sprite.SetSize(spriteWidth, spriteHeight);
			
			Vector3 pos = sprite.transform.position;
			
			if(isHorizotal){
				// Centres the sprite, shifted by half the offset difference; e.g. camera width
				// 960, left 100 and right 20 give width 840 at x 40.
				pos.x = (offsetLeft - offsetRight) /2f;
			}
			if(isVertical){
				pos.y = (offsetBottom - offsetTop) /2f;
			}
			sprite.transform.position = pos;
		}
		
		Destroy(this);
	}

	void Update(){
		if(!Application.isPlaying){
			UpdateSize();
		}
	}
}
