/*
 * Request and response for listing a host's disks through the admin service. Each VDInfo gives a
 * disk's storage system name, LUN path and host mount point, for example filer7,
 * /vol/vol_exch/lun1 and F:\. SANLegacySupportUtils copies these fields into footprint resources.
 */
using System.Collections.Generic;

namespace SnapDrive.Nsf.Interfaces
{
    public class GetDisksRequest
    {
        public string Host
        {
            get;
            set;
        }

        public bool GetDiskOnVmdks
        {
            get;
            set;
        }

        public bool GetFlexCloneLevel
        {
            get;
            set;
        }
    }

    public class GetDisksResponse
    {
        public List<VDInfo> Disks
        {
            get;
            set;
        }
    }

    public class VDInfo
    {
        public string szFilerName
        {
            get;
            set;
        }

        public string szLunPath
        {
            get;
            set;
        }

        public string szMountPoint
        {
            get;
            set;
        }
    }
}
