/*
 * Holds a process-wide, settable flag for VMDK discovery that stays false until assigned.
 */
namespace SnapDrive.Nsf.Common.Configuration
{
    public static class SiConfigSettings
    {
        public static bool ShouldDiscoverVMDKs
        {
            get;
            set;
        }
    }
}
