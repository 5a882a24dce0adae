// Stand-in for SpriteManager 2's ISpritePackable (SM2): a sprite whose animation frames the atlas builder packs.
using UnityEngine;

public interface ISpritePackable
{
	GameObject gameObject { get; }
	TextureAnim[] States { get; set; }
	Color Color { get; set; }
	bool SupportsArbitraryAnimations { get; }
	SpriteRoot.ANCHOR_METHOD Anchor { get; }
}
