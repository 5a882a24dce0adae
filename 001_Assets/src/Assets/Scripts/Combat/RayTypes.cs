public enum RayTypes
{
    RAY_BURST,
    RAY_SUPERBURST,
    RAY_BOOSTED
}
