/*
 * Hosts NoteService on a loopback address, registers key 4 for that address, then prints the
 * result of each client call. The key is stored after the host opens and before the first call,
 * because IsSigned looks it up by the host's base address when each signed request arrives. The
 * last call signs by hand through a typed proxy.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using Encore.WcfRestUtilities;

namespace Example
{
    // Hosts the note service on 127.0.0.1 and calls it, signed, plain and through a proxy.
    // Usage: mono Example.exe [port]
    public static class Program
    {
        private const long KeyID = 4;
        private const string KeyValue = "secret";

        public static void Main(string[] args)
        {
            string address = "http://127.0.0.1:" + (args.Length > 0 ? args[0] : "8731") + "/";

            using (var host = new WebServiceHost(typeof(NoteService), new Uri(address)))
            {
                host.Open();
                // The Uri must equal the host's base address, since that is the key the service
                // looks up.
                new DefaultAuthenticationKeyRepositoryFactory().Create()[new Uri(address)] = new AuthenticationKey(KeyID, KeyValue);

                Show("signed POST", RestClientUtilities.Post<Note, Note>(address, "signed/notes", new Note { Text = "hello" }, KeyID, KeyValue, DateTime.UtcNow.Ticks));
                Show("signed PUT", RestClientUtilities.Put<Note, Note>(address, "signed/notes", new Note { Text = "hello" }, KeyID, KeyValue, DateTime.UtcNow.Ticks));
                Show("signed GET", RestClientUtilities.Get<Note>(address, "signed/notes/hello", KeyID, KeyValue, DateTime.UtcNow.Ticks));
                Show("preshared GET", RestClientUtilities.Get<Note>(address, "signed/notes/hello", 0, "", DateTime.UtcNow.Ticks));
                // The service answers 401, and the client returns null, which is printed as
                // refused.
                Show("wrong key GET", RestClientUtilities.Get<Note>(address, "signed/notes/hello", KeyID, "wrong", DateTime.UtcNow.Ticks));
                Show("plain GET", RestClientUtilities.Get<Note>(address, "notes/hello"));
                Show("plain POST", RestClientUtilities.Post<Note, Note>(address, "notes", new Note { Text = "hello" }));
                Show("plain PUT", RestClientUtilities.Put<Note, Note>(address, "notes", new Note { Text = "hello" }));

                INoteService proxy = RestClientUtilities.GetServiceProxy<INoteService>(address);

                // The scope makes the proxy's channel the current operation context, so the
                // headers added inside it go on the proxy's next request.
                using (new OperationContextScope((IContextChannel)proxy))
                {
                    long utcTicks = DateTime.UtcNow.Ticks;
                    // The content length is 0 for a GET, and the URI is the full address plus the
                    // path the proxy will request, so the text matches what the service rebuilds.
                    string plainText = AuthenticationHelper.StringToBeHashed(address + "signed/notes/proxy", 0, utcTicks);

                    RestHeadersUtilities.AddAuthenticationHeaderToRequest(KeyID, HashManager.GenerateHash(plainText, KeyValue));
                    RestHeadersUtilities.AddTimeStampHeaderToRequest(utcTicks);
                    Show("proxy signed GET", proxy.SignedGet("proxy"));
                }
            }
        }

        private static void Show(string call, Note note)
        {
            Console.WriteLine(call + ": " + (note == null ? "refused" : note.Text + ", key " + note.KeyId + ", headers " + string.Join(" ", note.RequestHeaders)));
        }
    }
}
