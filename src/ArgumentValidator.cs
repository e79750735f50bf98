using System;

namespace Encore.Utilities
{
    public static class ArgumentValidator
    {
        #region Public Methods

        // Throws when a required argument is null, naming that argument
        public static void CheckForNullReference(object value, string argumentName)
        {
            if (value == null)
                throw new ArgumentNullException(argumentName);
        }

        #endregion
    }
}
