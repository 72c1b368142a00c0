using System;
using System.Collections.Generic;
using SnapDrive.Nsf.Interfaces;
using SnapDrive.Nsf.Core;
using SnapDrive.Nsf.Core.Storage;

namespace SnapDrive.Nsf.Core
{
    /// <summary>
    /// Keys hash to a single bucket, so each lookup walks the keys and may resolve storage system
    /// ids for each comparison.
    /// </summary>
    public class SnapMirrorRestoreSnapshotLocatorDic : Dictionary<SnapMirrorRestoreSnapshotLocator /* Storage resource including RestoreType, Snapshot name, Volume name 
                                                                                               *  and its id present on the filer */, 
                                                                                 List<String> /* List of snap shot uuid on each of the secondary filers, used during restore */>
 
    {
    }

    /// <summary>
    /// Identity is the source vserver and volume, an optional destination, the snapshot name and an
    /// optional version UUID.
    /// </summary>
    public class SnapMirrorRestoreSnapshotLocator : IEquatable<SnapMirrorRestoreSnapshotLocator>
    {
        /// <summary>
        /// Name of the Source storage system.
        /// </summary>
        public string SourceVserverName
        {
            get;
            set;
        }

        /// <summary>
        /// Name of the Source Volume.
        /// </summary>
        public string SourceVolumeName
        {
            get;
            set;
        }

        /// <summary>
        /// Name of the destination storage system.
        /// </summary>
        public string DestinationVserverName
        {
            get;
            set;
        }

        /// <summary>
        /// Name of the destination Volume.
        /// </summary>
        public string DestinationVolumeName
        {
            get;
            set;
        }

        /// <summary>
        /// Snapshot name is retrieved using events notification/smsnap list
        /// </summary>
        public string SnapshotName
        {
            get;
            set;
        }

        /// <summary>
        /// Snapshot UUID is retrived using snap history.
        /// </summary>
        public string VersionUuid
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SnapMirrorRestoreSnapshotLocator()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sourceVserverName"></param>
        /// <param name="sourceVolumeName"></param>
        /// <param name="snapshotName"></param>
        /// <param name="versionUuid"></param>
        public SnapMirrorRestoreSnapshotLocator(string sourceVserverName, string sourceVolumeName, string snapshotName, string versionUuid)
        {
            SourceVserverName = sourceVserverName;
            SourceVolumeName = sourceVolumeName;
            SnapshotName = snapshotName;
            VersionUuid = versionUuid;
        }

        /// <summary>
        /// Returns true, if the object matches the current object.
        /// </summary>
        /// <param name="compareTo"></param>
        /// <returns></returns>
        public bool Equals(SnapMirrorRestoreSnapshotLocator compareTo)
        {
            if (compareTo == null)
                return false;

            // Vservers are compared through the ids that GetStorageSystemId returns, not by name.
            // An empty source vserver on either side never matches, not even against the same
            // instance.
            if (string.IsNullOrEmpty(compareTo.SourceVserverName) || string.IsNullOrEmpty(this.SourceVserverName) || StorageSystemManager.GetStorageSystemId(compareTo.SourceVserverName) != StorageSystemManager.GetStorageSystemId(this.SourceVserverName))
                return false;

            // string.Compare here is case-sensitive, so volume names differing only in case do not
            // match.
            if (string.IsNullOrEmpty(compareTo.SourceVolumeName) || string.IsNullOrEmpty(this.SourceVolumeName) || string.Compare(compareTo.SourceVolumeName, this.SourceVolumeName) != 0)
                return false;

            // The destination is optional: both empty counts as a match, while only one empty does
            // not.
            if (string.IsNullOrEmpty(compareTo.DestinationVserverName) != string.IsNullOrEmpty(this.DestinationVserverName) || (!string.IsNullOrEmpty(this.DestinationVserverName) && StorageSystemManager.GetStorageSystemId(compareTo.DestinationVserverName) != StorageSystemManager.GetStorageSystemId(this.DestinationVserverName))) 
                return false;

            if (string.IsNullOrEmpty(compareTo.DestinationVolumeName) != string.IsNullOrEmpty(this.DestinationVolumeName) || (!string.IsNullOrEmpty(this.DestinationVolumeName) && string.Compare(compareTo.DestinationVolumeName, this.DestinationVolumeName) != 0))
                return false;

            if (string.IsNullOrEmpty(compareTo.SnapshotName) || string.IsNullOrEmpty(this.SnapshotName) || string.Compare(compareTo.SnapshotName, this.SnapshotName) != 0)
                return false;

            // A missing UUID on both sides counts as a match. A UUID on only one side fails the
            // next check.
            if (string.IsNullOrEmpty(compareTo.VersionUuid) && string.IsNullOrEmpty(this.VersionUuid))
                return true;

            if (string.IsNullOrEmpty(compareTo.VersionUuid) || string.IsNullOrEmpty(this.VersionUuid) || string.Compare(compareTo.VersionUuid, this.VersionUuid) != 0)
                return false;

            return true;

        }

        /// <summary>
        /// Checks whether the object is SnapMirrorRestoreSnapshotLocator or not and perform Equality check, if yes.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            // For a null obj, base.Equals returns false, because this instance is not null.
            if (obj == null)
                return base.Equals(obj);

            SnapMirrorRestoreSnapshotLocator locator = obj as SnapMirrorRestoreSnapshotLocator;
            if (locator == null)
                return false;
            else
                return Equals(locator);
        }

        /// <summary>
        /// Returns the same hash code for all objects, so that equality is decided by Equals.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Equality goes through resolved storage system ids, so no hash of the names could
            // stay consistent with Equals. The cost is that hashed lookups compare against every
            // key.
            return 0;
        }
    }
}
