/*
 * Holds a key ID and its key value behind IAuthenticationKey. Both setters are private, so the
 * pair is fixed once the constructor, which checks the value with ArgumentValidator before
 * assigning, has run.
 */
using Encore.Utilities;

namespace Encore.WcfRestUtilities
{
    #region AuthenticationKey

    // Public Authentication Key class
    public class AuthenticationKey: IAuthenticationKey
    {
        #region Constructors

        public AuthenticationKey(long id, string value)
        {
            ArgumentValidator.CheckForNullReference(value, "value");

            // Set the values
            this.Id = id;
            this.Value = value;
        }

        #endregion

        #region Interface Properties

        public long Id
        {
            get;
            private set;
        }

        public string Value
        {
            get;
            private set;
        }

        #endregion

    }

    #endregion
}
