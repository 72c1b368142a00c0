/*
 * Copies the fields of a legacy disk record into footprint resources. The mount point becomes the
 * filesystem's name, and the LUN takes its path and storage system name from the record. The LUN's
 * mode and id come from the caller because VDInfo carries neither.
 */
using SnapDrive.Nsf.Interfaces;

namespace SnapDrive.Nsf.Core
{
    public static class SANLegacySupportUtils
    {
        public static void SetSanStorageFootprintHostResource(SDFilesystem filesystem, VDInfo vdInfo)
        {
            filesystem.ResourceName = vdInfo.szMountPoint;
        }

        public static void SetSanStorageFootprintStorageSystemResource(SDStorageSystemLUN lun, VDInfo vdInfo, string storageSystemMode, SDStorageSystemId storageSystemId)
        {
            lun.ResourceName = vdInfo.szLunPath;
            lun.StorageSystemName = vdInfo.szFilerName;
            lun.StorageSystemMode = storageSystemMode;
            lun.StorageSystemId = storageSystemId;
        }
    }
}
