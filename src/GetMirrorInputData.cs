/*
 * Groups an array of storage volumes with two strings, mode and filter, as plain settable
 * properties without checks.
 */
using SnapDrive.Nsf.Interfaces;

namespace SnapDrive.Nsf.Core
{
    public class GetMirrorInputData
    {
        /// <summary>
        /// Starts as null until a caller assigns an array.
        /// </summary>
        public StorageVolume[] storageVolumes
        {
            get;
            set;
        }

        public string Mode
        {
            get;
            set;
        }

        public string Filter
        {
            get;
            set;
        }
    }
}
