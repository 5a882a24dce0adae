public abstract class Difference
{
}
