public enum MeshBundleType
{
    Regular,
    Skinned
}
