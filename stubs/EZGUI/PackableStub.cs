// Stand-in for SpriteManager 2's PackableStub (SM2): the base of a sprite that the atlas builder packs.
using UnityEngine;

public abstract class PackableStub : MonoBehaviour
{
	public abstract void Aggregate(PathFromGUIDDelegate guid2Path, LoadAssetDelegate load, GUIDFromPathDelegate path2Guid);
	public abstract Texture2D[] SourceTextures { get; }
	public abstract CSpriteFrame[] SpriteFrames { get; }
	public abstract CSpriteFrame DefaultFrame { get; }
	public abstract Material GetPackedMaterial(out string errString);
	public abstract bool DoNotTrimImages { get; set; }
	public abstract void SetUVs(Rect uvs);
}
