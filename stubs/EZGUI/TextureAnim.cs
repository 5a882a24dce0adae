// Stand-in for SpriteManager 2's TextureAnim (SM2): a named animation and its frames.
[System.Serializable]
public class TextureAnim
{
	public string name = "";
	public float framerate = 15f;
	public int loopCycles;
	public UVAnimation.ANIM_END_ACTION onAnimEnd;
	public string[] framePaths = new string[0];
	public string[] frameGUIDs = new string[0];
	public CSpriteFrame[] spriteFrames = new CSpriteFrame[0];

	public void Allocate()
	{
	}
}
