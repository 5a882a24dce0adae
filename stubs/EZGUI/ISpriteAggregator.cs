// Stand-in for SpriteManager 2's ISpriteAggregator (SM2): an object that hands its textures to the atlas builder.
using UnityEngine;

public interface ISpriteAggregator
{
	GameObject gameObject { get; }
	void Aggregate(PathFromGUIDDelegate guid2Path, LoadAssetDelegate load, GUIDFromPathDelegate path2Guid);
	Texture2D[] SourceTextures { get; }
	CSpriteFrame[] SpriteFrames { get; }
	Material GetPackedMaterial(out string errString);
	bool DoNotTrimImages { get; set; }
}
