using System;
using System.Diagnostics.CodeAnalysis;
using Encore.Utilities;
namespace Encore.WcfRestUtilities
{
    #region AuthenticationKeyRepository

    // The AuthenticationKeyRepository is simply a dictionary with no additional methods or properties.
    // It is used primarily to provide a mechanism to create a specific hashtable type for the IOC container
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")] // AuthenticationKeyRepository is created to setup IOC rules.
    internal class AuthenticationKeyRepository : ConcurrentDictionary<Uri, IAuthenticationKey>, IAuthenticationKeyRepository
    {

    }

    #endregion
}
