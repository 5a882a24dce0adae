// Stand-in for SpriteManager 2's CSpriteFrame (SM2): one animation frame's place in the atlas.
using UnityEngine;

[System.Serializable]
public class CSpriteFrame
{
	public Rect uvs;
}
