/*
 * Checks that separate factory instances hand out the same key repository and that a key needs a
 * value.
 */
using System;
using Encore.WcfRestUtilities;
using Xunit;

public class KeyTests
{
    [Fact]
    public void TheFactoryHandsOutOneSharedRepositoryOfKeysByServiceUri()
    {
        var service = new Uri("http://127.0.0.1:9/keys/");
        new DefaultAuthenticationKeyRepositoryFactory().Create()[service] = new AuthenticationKey(7, "secret");

        // A second factory still sees the key stored through the first.
        IAuthenticationKey key = new DefaultAuthenticationKeyRepositoryFactory().Create()[service];

        Assert.Equal(7, key.Id);
        Assert.Equal("secret", key.Value);
    }

    [Fact]
    public void AKeyWithoutAValueIsRefused()
    {
        Assert.Equal("value", Assert.Throws<ArgumentNullException>(() => new AuthenticationKey(7, null)).ParamName);
    }
}
