using Encore.Utilities;

namespace Encore.WcfRestUtilities
{
    /// <summary>
    /// This is the factory that the IOC container uses to retrieve the Authentication key repository. It allows us to have a singleton repository.
    /// </summary>
    public class DefaultAuthenticationKeyRepositoryFactory : IFactory<IAuthenticationKeyRepository>
    {
         #region IFactory<IAuthenticationKeyRepository> Members
        public IAuthenticationKeyRepository Create()
        {
            AuthenticationKeyRepository repository = null;

            // Try and get the singleton instance of this key repository and return it as necessary 
            SessionSingleton<AuthenticationKeyRepository>.TryGetOrCreateInstance(out repository);

            // Returned exactly as the out parameter left it, because the success flag from the
            // call is never examined.
            return repository;
        }

#endregion
    }
}
