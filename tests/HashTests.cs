/*
 * Pins the hashing helpers to fixed inputs and outputs: hash generation, key and preshared checks,
 * the layout of the signed text, and hex parsing.
 */
using System.Diagnostics;
using System.IO;
using Encore.WcfRestUtilities;
using Xunit;

public class HashTests
{
    [Fact]
    public void GenerateHashIsBase64HmacSha256OfTheTextUnderTheKey()
    {
        // RFC 4231, test case 2
        Assert.Equal("W9zBRr9gdU5qBCQmCJV1x1oAPwidJzmDnexYuWTsOEM=", HashManager.GenerateHash("what do ya want for nothing?", "Jefe"));
    }

    [Fact]
    public void CheckKeyHashAcceptsTheKeysHashAndLogsAWarningOnAMismatch()
    {
        var log = new StringWriter();
        var listener = new TextWriterTraceListener(log);
        // The listener captures trace output so the failed check's warning can be asserted; it is
        // removed in finally so later tests do not write to it.
        Trace.Listeners.Add(listener);
        try
        {
            Assert.True(HashManager.CheckKeyHash("/items0123", "secret", HashManager.GenerateHash("/items0123", "secret")));
            Assert.False(HashManager.CheckKeyHash("/items0123", "secret", HashManager.GenerateHash("/items0123", "other")));
            // Flushed first so the writer holds the warning before it is read.
            listener.Flush();
            Assert.Contains("Key hash check failed- PlainText: /items0123", log.ToString());
            Assert.Contains(typeof(HashManager).FullName, log.ToString());
        }
        finally
        {
            Trace.Listeners.Remove(listener);
        }
    }

    [Fact]
    public void CheckPresharedHashAcceptsOnlyTheWholePresharedHash()
    {
        string hash = HashManager.GenerateHash("/items0123");

        // The preshared key is the one App.config sets
        Assert.Equal(HashManager.GenerateHash("/items0123", "tests' preshared key"), hash);
        Assert.True(HashManager.CheckPresharedHash("/items0123", hash));
        Assert.False(HashManager.CheckPresharedHash("/items0123", HashManager.GenerateHash("/items0123", "secret")));
        // A hash missing its first character and a null hash are both refused with false rather
        // than an exception.
        Assert.False(HashManager.CheckPresharedHash("/items0123", hash.Substring(1)));
        Assert.False(HashManager.CheckPresharedHash("/items0123", null));
    }

    [Fact]
    public void StringToBeHashedIsPathAndQueryThenLengthThenTicks()
    {
        // Host and port are dropped; the path and query /svc/items?id=2, then length 15, then
        // ticks 99 are joined into /svc/items?id=21599.
        Assert.Equal("/svc/items?id=21599", AuthenticationHelper.StringToBeHashed("http://127.0.0.1:8080/svc/items?id=2", 15, 99));
    }

    [Fact]
    public void ConvertHexStringToByteArrayReadsEachPairOfDigits()
    {
        Assert.Equal(new byte[] { 0x0a, 0xff, 0x10 }, RestClientUtilities.ConvertHexStringToByteArray("0aFF10"));
    }
}
