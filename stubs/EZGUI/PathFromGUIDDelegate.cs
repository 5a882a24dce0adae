// Stand-in for SpriteManager 2's PathFromGUIDDelegate (SM2 atlas builder).
public delegate string PathFromGUIDDelegate(string guid);
