// Stand-in for mapping a network drive on a Windows host: maps a drive letter to a CIFS share
// through WNetAddConnectionW of the mpr.dll stand-in (stubs/mpr.c, built into libmpr.dll.so).
using System.Runtime.InteropServices;

namespace SnapDrive.Stubs
{
    public static class MappedDrives
    {
        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnectionW(string remoteName, string password, string localName);

        public static int Map(string drive, string sharePath)
        {
            return WNetAddConnectionW(sharePath, null, drive);
        }
    }
}
