// Stand-in for SpriteManager 2's LoadAssetDelegate (SM2 atlas builder).
using UnityEngine;

public delegate Object LoadAssetDelegate(string path, System.Type type);
