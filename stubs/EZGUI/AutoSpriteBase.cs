// Stand-in for EZ GUI's AutoSpriteBase (EZ GUI / SpriteManager 2): a sprite with animation states.
public class AutoSpriteBase : SpriteRoot
{
	int state;

	public void SetState(int index)
	{
		state = index;
	}
}
