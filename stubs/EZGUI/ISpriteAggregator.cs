// Stand-in for SpriteManager 2's ISpriteAggregator (SM2): an object that hands its textures to the atlas builder.
using UnityEngine;

public interface ISpriteAggregator
{
	GameObject gameObject { get; }
}
