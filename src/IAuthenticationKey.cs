/*
 * Read-only view of a key: a numeric ID plus its value string.
 */
namespace Encore.WcfRestUtilities
{
    public interface IAuthenticationKey
    {
        long Id { get; }
        string Value { get; }
    }
}
