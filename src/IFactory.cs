/*
 * Declares one Create method that returns a value of T.
 */
namespace Encore.Utilities
{
    public interface IFactory<T>
    {
        T Create();
    }
}
