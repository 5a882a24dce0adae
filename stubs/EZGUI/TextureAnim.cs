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
		if (framePaths == null)
			framePaths = new string[0];
		if (frameGUIDs == null)
			frameGUIDs = new string[0];
		if (spriteFrames == null)
			spriteFrames = new CSpriteFrame[0];
		int n = spriteFrames.Length;
		if (n < frameGUIDs.Length)
		{
			System.Array.Resize(ref spriteFrames, frameGUIDs.Length);
			for (int i = n; i < spriteFrames.Length; i++)
				spriteFrames[i] = new CSpriteFrame();
		}
	}
}
