/*
 * Serves one Note data contract over six REST routes: three plain ones that answer with the method
 * name and the text, and three under signed/ that call IsSigned first. IsSigned rebuilds the
 * signed text from the request URI, content length and timestamp header, and checks the hash that
 * was sent. On success it writes the accepted signature into the response and then hands off to
 * the matching plain method. Answer reads the request and response headers back into the Note, so
 * the caller sees what the service saw, including that signature.
 */
using System.Net;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;
using Encore.WcfRestUtilities;

namespace Example
{
    // What the service saw of a request, sent back to the caller
    [DataContract]
    public class Note
    {
        [DataMember] public string Text { get; set; }
        /// <summary>
        /// The plain-call test expects -1 here when no Authentication header was sent.
        /// </summary>
        [DataMember] public long KeyId { get; set; }
        [DataMember] public long TimeStamp { get; set; }
        [DataMember] public string[] RequestHeaders { get; set; }
        [DataMember] public string[] ResponseHeaders { get; set; }
        /// <summary>
        /// Filled only on an accepted signed call, because IsSigned writes the Authentication
        /// response header before Answer reads it; the tests expect the form keyId:hash.
        /// </summary>
        [DataMember] public string Signature { get; set; }
    }

    [ServiceContract]
    public interface INoteService
    {
        [OperationContract, WebGet(UriTemplate = "notes/{text}")]
        Note Get(string text);

        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "notes")]
        Note Post(Note note);

        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "notes")]
        Note Put(Note note);

        /// <summary>
        /// The signed routes have their own path, and the path is part of the hashed text, so a
        /// signature made for one route does not match another.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "signed/notes/{text}")]
        Note SignedGet(string text);

        [OperationContract, WebInvoke(Method = "POST", UriTemplate = "signed/notes")]
        Note SignedPost(Note note);

        [OperationContract, WebInvoke(Method = "PUT", UriTemplate = "signed/notes")]
        Note SignedPut(Note note);
    }

    // Answers plain requests, and signed ones whose signature checks out against the key held for this service
    public class NoteService : INoteService
    {
        public Note Get(string text)
        {
            return Answer("GET " + text);
        }

        public Note Post(Note note)
        {
            return Answer("POST " + note.Text);
        }

        public Note Put(Note note)
        {
            return Answer("PUT " + note.Text);
        }

        public Note SignedGet(string text)
        {
            // A refused call returns a null body with the 401 status that IsSigned set; reusing
            // the plain Get makes both routes answer alike.
            return IsSigned() ? Get(text) : null;
        }

        public Note SignedPost(Note note)
        {
            return IsSigned() ? Post(note) : null;
        }

        public Note SignedPut(Note note)
        {
            return IsSigned() ? Put(note) : null;
        }

        // Key ID 0 is signed with the preshared key; any other ID must be the one of this service's key.
        // An accepted signature is sent back in the response's Authentication header, a refused one answers 401.
        private static bool IsSigned()
        {
            IncomingWebRequestContext request = WebOperationContext.Current.IncomingRequest;
            IAuthenticationKey key;
            // A new factory still yields the repository the host registered its key in; the lookup
            // uses the first base address, and a missing entry leaves key null.
            new DefaultAuthenticationKeyRepositoryFactory().Create().TryGetValue(OperationContext.Current.Host.BaseAddresses[0], out key);

            long keyID = RestHeadersUtilities.GetAuthenticationKeyID();
            string hash = RestHeadersUtilities.GetAuthenticationKeyValue();
            string plainText = AuthenticationHelper.StringToBeHashed(request.UriTemplateMatch.RequestUri, request.ContentLength, RestHeadersUtilities.GetAuthenticationTimeStamp());

            // Example: key ID 7 against a stored key with ID 4, or with no stored key at all, is
            // refused without hashing.
            bool signed = keyID == 0 ? HashManager.CheckPresharedHash(plainText, hash) : key != null && key.Id == keyID && HashManager.CheckKeyHash(plainText, key.Value, hash);

            if (signed)
                RestHeadersUtilities.AddAuthenticationHeaderToResponse(keyID, hash);
            else
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Unauthorized;

            return signed;
        }

        private static Note Answer(string text)
        {
            // Added before the header keys are read below, so Served-By shows up in
            // ResponseHeaders.
            RestHeadersUtilities.AddHeaderToResponse("Served-By", "NoteService");

            return new Note
            {
                Text = text,
                KeyId = RestHeadersUtilities.GetAuthenticationKeyID(),
                TimeStamp = RestHeadersUtilities.GetAuthenticationTimeStamp(),
                RequestHeaders = RestHeadersUtilities.GetAllRequestHeaderKeys(),
                ResponseHeaders = RestHeadersUtilities.GetAllResponseHeaderKeys(),
                Signature = RestHeadersUtilities.GetResponseHeaderValue("Authentication")
            };
        }
    }
}
