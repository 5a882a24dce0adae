/*
 * Packs a set of textures into one square texture and remembers the UV rectangle of each source
 * texture so it can be looked up.
 */
using UnityEngine;
using System.Collections.Generic;
 	
public class Atlass 
{	
	public readonly string Tag;
	public readonly Texture2D Texture;

	Rect[] UVs;
	Dictionary<Texture, int> tex2index;

	public Atlass(Texture2D[] textures, int maxAtlassSize, int padSize, string tag)
	{
		Tag = tag;
		Texture = new Texture2D(maxAtlassSize, maxAtlassSize, textures[0].format, true);
		Texture.name = tag;
		// PackTextures returns rectangles in input order, so texture i maps to UVs[i]. The atlas
		// may come out smaller than maxAtlassSize.
		UVs = Texture.PackTextures(textures, padSize, maxAtlassSize, false); 
		tex2index = new Dictionary<Texture, int>(textures.Length);
		
		for(int i = 0; i < textures.Length; ++i)
		{	
			// Add throws on a duplicate texture, so the inputs must be distinct.
			tex2index.Add(textures[i],i);	
		}	
	}
	
	public Rect GetUVsFor(Texture2D texture)
	{
		if (tex2index.ContainsKey(texture))
		{
			return UVs[tex2index[texture]];
		}
		else
		{
			throw new System.Exception("Texture has not been found in atlass.");
		} 
	}

	public bool Contains(Texture2D texture)
	{
		return tex2index.ContainsKey(texture);
	}
}
