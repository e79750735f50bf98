using System;

namespace Encore.Utilities
{
    // Holds the one instance of T that is shared for the life of the application
    public static class SessionSingleton<T> where T : class, new()
    {
        private static readonly Lazy<T> Instance = new Lazy<T>(() => new T());

        #region Public Methods

        // Gets the shared instance, creating it on the first call; the creation is safe across threads
        public static bool TryGetOrCreateInstance(out T instance)
        {
            instance = Instance.Value;
            return instance != null;
        }

        #endregion
    }
}
