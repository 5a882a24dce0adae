// Stand-in for SpriteManager 2's SimpleSprite (SM2): a single-texture sprite; draws nothing.
public class SimpleSprite : SpriteRoot
{
}
