/*
 * Writes a warning, prefixed with the given type, to every listener registered with Trace.
 */
using System;
using System.Diagnostics;

namespace Encore.Logger
{
    public static class Log
    {
        #region Public Methods

        public static void LogWarn(string message, Type type)
        {
            Trace.TraceWarning("{0}: {1}", type, message);
        }

        #endregion
    }
}
