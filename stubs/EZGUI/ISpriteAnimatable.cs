// Stand-in for SpriteManager 2's ISpriteAnimatable (SM2): an entry of the SpriteAnimationPump's list.
public interface ISpriteAnimatable
{
	bool StepAnim(float dt);
	ISpriteAnimatable prev { get; set; }
	ISpriteAnimatable next { get; set; }
}
