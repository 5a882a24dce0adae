// Stand-in for SpriteManager 2's PackedSprite (SM2): an atlas-packed sprite; draws nothing.
public class PackedSprite : AutoSpriteBase
{
}
