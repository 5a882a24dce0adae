// Stand-in for SpriteManager 2's ISpritePackable (SM2): a sprite whose animation frames the atlas builder packs.
using UnityEngine;

public interface ISpritePackable
{
	GameObject gameObject { get; }
}
