/*
 * Finds the network share behind a mapped drive letter by calling the Windows WNetGetConnectionW
 * function from mpr.dll. Success is returned as a bool and the UNC path through an out parameter.
 */
using System.Runtime.InteropServices;
using System.Text;
using SnapDrive.Nsf.Common.Logging;

namespace SnapDrive.Nsf.Common.Infrastructure
{
    public static class NativeMethods
    {
        public const int NO_ERROR = 0;

        [DllImport("mpr.dll", CharSet = CharSet.Unicode, EntryPoint = "WNetGetConnectionW")]
        public static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int length);
    }
}

namespace SnapDrive.Nsf.Common.Infrastructure.Utils
{
    public static class PathUtils
    {
        private const int MaxPath = 260;

        /// <summary>
        /// Only the first two characters of hostVolume are used, so "Z:\" and "Z:\data" both query
        /// "Z:"; hostVolume must therefore be at least two characters long. With Z: mapped to
        /// \\vs1\projects, the method returns true with that path.
        /// </summary>
        public static bool GetShareFromHostVolumePath(string hostVolume, out string sharePath)
        {
            try
            {
                NsfLogger.LogBeginFunction();
                StringBuilder remoteName = new StringBuilder(MaxPath);
                // length is passed in characters and matches the 260-character buffer.
                int length = remoteName.Capacity;
                int result = NativeMethods.WNetGetConnection(hostVolume.Substring(0, 2), remoteName, ref length);
                // Any nonzero code, such as for a drive that is not a network connection, yields
                // false and a null path; the code is only traced.
                if (result != NativeMethods.NO_ERROR)
                {
                    NsfLogger.LogTrace(string.Format("WNetGetConnection failed for {0}. Error: {1}", hostVolume, result));
                    sharePath = null;
                    return false;
                }

                sharePath = remoteName.ToString();
                return true;
            }
            finally
            {
                NsfLogger.LogEndFunction();
            }
        }
    }
}
