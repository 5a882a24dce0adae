// Stand-in for SpriteManager 2's GUIDFromPathDelegate (SM2 atlas builder).
public delegate string GUIDFromPathDelegate(string path);
