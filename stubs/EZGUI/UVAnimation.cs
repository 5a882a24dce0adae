// Stand-in for SpriteManager 2's UVAnimation (SM2): what a sprite animation does when it ends.
public class UVAnimation
{
	public enum ANIM_END_ACTION
	{
		Do_Nothing,
		Revert_To_Static,
		Play_Default_Anim,
		Hide,
		Deactivate,
		Destroy
	}
}
