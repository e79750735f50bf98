using System;
using System.Collections.Generic;

namespace Encore.WcfRestUtilities
{
    // The repository of authentication keys: a dictionary of service Uri to the key that service uses
    public interface IAuthenticationKeyRepository : IDictionary<Uri, IAuthenticationKey>
    {
    }
}
