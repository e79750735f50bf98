/*
 * Each test gets its own host on a free loopback port, with key 4 and value secret registered for
 * that address. Dispose closes the host, and xUnit builds a new class instance for every test.
 * Signed calls use one fixed tick count so a test can recompute the exact signature and compare
 * the timestamp the service read. The tests cover accepted, wrong-key, preshared, plain and proxy
 * calls.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Web;
using Encore.WcfRestUtilities;
using Example;
using Xunit;

// Calls the example's note service, hosted on 127.0.0.1 for these tests, through the library
public class ServiceTests : IDisposable
{
    /// <summary>
    /// Fixed rather than read from the clock, so the expected hash and TimeStamp are known in
    /// advance.
    /// </summary>
    private const long Ticks = 636000000000000000;
    private readonly string address;
    private readonly WebServiceHost host;

    public ServiceTests()
    {
        // Port 0 lets the system pick a free port, which is read back and then released for the
        // host.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        this.address = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
        listener.Stop();

        this.host = new WebServiceHost(typeof(NoteService), new Uri(this.address));
        this.host.Open();
        // Registered under the same address the host was opened on, since IsSigned looks the key
        // up by the host's base address.
        new DefaultAuthenticationKeyRepositoryFactory().Create()[new Uri(this.address)] = new AuthenticationKey(4, "secret");
    }

    public void Dispose()
    {
        this.host.Close();
    }

    [Fact]
    public void SignedCallsAreAcceptedAndTheServiceSeesTheirKeyAndTimeStamp()
    {
        Note posted = RestClientUtilities.Post<Note, Note>(this.address, "signed/notes", new Note { Text = "hello" }, 4, "secret", Ticks);
        Note put = RestClientUtilities.Put<Note, Note>(this.address, "signed/notes", new Note { Text = "hello" }, 4, "secret", Ticks);
        Note got = RestClientUtilities.Get<Note>(this.address, "signed/notes/hello", 4, "secret", Ticks);

        Assert.Equal(new[] { "POST hello", "PUT hello", "GET hello" }, new[] { posted.Text, put.Text, got.Text });
        Assert.Equal(4, got.KeyId);
        Assert.Equal(Ticks, got.TimeStamp);
        Assert.Contains("Authentication", got.RequestHeaders);
        Assert.Contains("TimeStamp", got.RequestHeaders);

        // The service answers with the signature it accepted
        string hash = HashManager.GenerateHash(AuthenticationHelper.StringToBeHashed(this.address + "signed/notes/hello", 0, Ticks), "secret");
        // The service echoes the accepted Authentication header: the key ID and the hash joined by
        // a colon.
        Assert.Equal("4:" + hash, got.Signature);
        Assert.Contains("Authentication", got.ResponseHeaders);
    }

    [Fact]
    public void ACallSignedWithTheWrongKeyReturnsDefault()
    {
        // The service answers 401 with no note, and the client gives back null instead of
        // throwing.
        Assert.Null(RestClientUtilities.Get<Note>(this.address, "signed/notes/hello", 4, "wrong", Ticks));
    }

    [Fact]
    public void AnEmptyKeySignsWithThePresharedKey()
    {
        Assert.Equal("GET hello", RestClientUtilities.Get<Note>(this.address, "signed/notes/hello", 0, "", Ticks).Text);
    }

    [Fact]
    public void PlainCallsRoundTripDataContractsAndReadResponseHeadersBack()
    {
        Note got = RestClientUtilities.Get<Note>(this.address, "notes/hello");

        Assert.Equal("GET hello", got.Text);
        // No Authentication header was sent, so the service reads a key ID of -1.
        Assert.Equal(-1, got.KeyId);
        Assert.DoesNotContain("Authentication", got.RequestHeaders);
        Assert.Contains("Served-By", got.ResponseHeaders);
        Assert.Null(got.Signature);
        Assert.Equal("POST hello", RestClientUtilities.Post<Note, Note>(this.address, "notes", new Note { Text = "hello" }).Text);
        Assert.Equal("PUT hello", RestClientUtilities.Put<Note, Note>(this.address, "notes", new Note { Text = "hello" }).Text);
    }

    [Fact]
    public void AProxyCallSendsTheHeadersAddedToItsRequest()
    {
        INoteService proxy = RestClientUtilities.GetServiceProxy<INoteService>(this.address);

        using (new OperationContextScope((IContextChannel)proxy))
        {
            // A GET has content length 0, and the URI is the one the proxy will request for
            // SignedGet("proxy").
            string hash = HashManager.GenerateHash(AuthenticationHelper.StringToBeHashed(this.address + "signed/notes/proxy", 0, Ticks), "secret");
            RestHeadersUtilities.AddAuthenticationHeaderToRequest(4, hash);
            RestHeadersUtilities.AddTimeStampHeaderToRequest(Ticks);

            Note got = proxy.SignedGet("proxy");

            Assert.Equal("GET proxy", got.Text);
            Assert.Equal(Ticks, got.TimeStamp);
        }
    }
}
