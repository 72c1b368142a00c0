/*
 * Writes log lines through System.Diagnostics.Trace, so output goes to whichever trace listeners
 * the process has configured. Begin and End calls bracket a method. CallerMemberName fills in the
 * caller's name at compile time, so LogBeginFunction() called inside Convert writes "Begin
 * Convert".
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace SnapDrive.Nsf.Common.Logging
{
    public static class NsfLogger
    {
        public static void LogBeginFunction([CallerMemberName] string functionName = "")
        {
            Trace.WriteLine("Begin " + functionName);
        }

        public static void LogEndFunction([CallerMemberName] string functionName = "")
        {
            Trace.WriteLine("End " + functionName);
        }

        /// <summary>
        /// LogInfo and LogError go through TraceInformation and TraceError, which mark the event
        /// level; LogTrace writes the bare text.
        /// </summary>
        public static void LogInfo(string message)
        {
            Trace.TraceInformation(message);
        }

        public static void LogTrace(string message)
        {
            Trace.WriteLine(message);
        }

        public static void LogError(string message)
        {
            Trace.TraceError(message);
        }
    }
}
