public interface IMeshBundle
{
}
