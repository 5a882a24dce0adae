/*
 * Counts how many users each shared texture has, so an asset is unloaded only when its last user
 * releases it. LoadTexture swaps a texture field held by the caller, lowering the old texture's
 * count and raising the new one's. UnloadTexture lowers the count and calls Resources.UnloadAsset
 * once it reaches zero or below.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextureStorage{
	private Dictionary<Texture2D, int> textures = new Dictionary<Texture2D, int>();
	private Rect RECT_DEFAULT = new Rect(0, 0, 1, 1);

	public TextureStorage(){
		Reset();
	}

	public void Reset(){
		textures.Clear();
	}

	/// <summary>
	/// Returns the updated count, or 0 for a null texture; e.g. two loads of one icon give 2, and
	/// one unload leaves 1 and keeps the asset.
	/// </summary>
	public int ChangeTextureUsage(Texture2D tex, int changeValue){
		int count = 0;
		
		if(tex != null){
			if(textures.TryGetValue(tex, out count)){
				count += changeValue;
				textures[tex] = count;
			}
			else{
				count = changeValue;
				textures.Add(tex, count);
			}
		}
		
		return count;
	}

	public void LoadTexture(ref Texture2D tex, SimpleSprite sprite, Texture2D texSrc){
		LoadTexture(ref tex, sprite, texSrc, RECT_DEFAULT);
	}

	public void LoadTexture(ref Texture2D tex, SimpleSprite sprite, Texture2D texSrc, Rect rect){
		// The previous texture's count drops but the texture is not unloaded, and a null source
		// disables the sprite's renderer.
		if(tex != null){
			ChangeTextureUsage(tex, -1);
		}
		
		tex = texSrc;
		if(tex != null){
			Utils.SetTextureToSprite(sprite, tex, rect);
			ChangeTextureUsage(tex, 1);
		}
		
		sprite.renderer.enabled = (tex != null);
	}

	public void LoadTexture(ref Texture2D tex, RGGridSprite sprite, Texture2D texSrc){
		LoadTexture(ref tex, sprite, texSrc, RECT_DEFAULT);
	}
	
	public void LoadTexture(ref Texture2D tex, RGGridSprite sprite, Texture2D texSrc, Rect rect){
		if(tex != null){
			ChangeTextureUsage(tex, -1);
		}
		
		tex = texSrc;
		if(tex != null){
			Utils.SetTextureToSprite(sprite, tex, rect);
			ChangeTextureUsage(tex, 1);
		}
		
		sprite.renderer.enabled = (tex != null);
	}
	
	public void UnloadTexture(ref Texture2D tex){
		if(tex != null){
			if(ChangeTextureUsage(tex, -1) <= 0){
				Resources.UnloadAsset(tex);
			}
			
			tex = null;
		}
	}
}
