/*
 * Resource types that make up storage footprints. SDStorageResource names a resource and its
 * storage system, and its subclasses mark it as a CIFS share, host filesystem, LUN or storage
 * volume. SDStorageFootprint is one host-to-storage edge, and SDStorageObjectGraph collects such
 * edges under a root resource. SDStorageSystemId is the only type here with value equality.
 */
using System;
using System.Collections.Generic;

namespace SnapDrive.Nsf.Interfaces
{
    /// <summary>
    /// Has no Equals override, so dictionaries keyed by resources compare instances, not names.
    /// </summary>
    public class SDStorageResource
    {
        public string ResourceName
        {
            get;
            set;
        }

        public string StorageSystemName
        {
            get;
            set;
        }
    }

    public class SDCIFSShare : SDStorageResource
    {
        public bool IsMountedToDrive
        {
            get;
            set;
        }

        public string MountedDrive
        {
            get;
            set;
        }
    }

    public class SDFilesystem : SDStorageResource
    {
    }

    /// <summary>
    /// Carries the storage system's mode and id alongside the LUN path; SANLegacySupportUtils fills
    /// them from values the caller supplies.
    /// </summary>
    public class SDStorageSystemLUN : SDStorageResource
    {
        public string StorageSystemMode
        {
            get;
            set;
        }

        public SDStorageSystemId StorageSystemId
        {
            get;
            set;
        }
    }

    public class StorageVolume : SDStorageResource
    {
    }

    public class SnapshotLocator
    {
    }

    public class SDStorageSystemId : IEquatable<SDStorageSystemId>
    {
        public string Identity
        {
            get;
            set;
        }

        public string Mode
        {
            get;
            set;
        }

        /// <summary>
        /// Any non-empty Identity counts as valid; Mode is not checked.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return !string.IsNullOrEmpty(Identity);
            }
        }

        public bool Equals(SDStorageSystemId other)
        {
            // Compares Identity ordinally and ignoring case, and ignores Mode. "VS1-UUID"
            // therefore equals "vs1-uuid", and two ids whose Identity is null are equal.
            return !ReferenceEquals(other, null) && string.Equals(Identity, other.Identity, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SDStorageSystemId);
        }

        public override int GetHashCode()
        {
            // Uses the same comparer as Equals, so equal ids hash alike; a null Identity hashes to
            // 0.
            return Identity == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Identity);
        }

        public static bool operator ==(SDStorageSystemId left, SDStorageSystemId right)
        {
            // Handles a null left side without calling Equals, so null == null is true.
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(SDStorageSystemId left, SDStorageSystemId right)
        {
            return !(left == right);
        }
    }

    public class SDStorageFootprint
    {
        public SDStorageFootprint(SDStorageResource hostResource, SDStorageResource storageResource)
        {
            HostResource = hostResource;
            StorageResource = storageResource;
        }

        public SDStorageResource HostResource
        {
            get;
            set;
        }

        public SDStorageResource StorageResource
        {
            get;
            set;
        }
    }

    public class SDStorageObjectGraph
    {
        public SDStorageObjectGraph(SDStorageResource root)
        {
            Root = root;
            Graph = new List<SDStorageFootprint>();
        }

        public SDStorageResource Root
        {
            get;
            set;
        }

        public List<SDStorageFootprint> Graph
        {
            get;
            set;
        }

        /// <summary>
        /// Appends without checking for duplicates, so an edge added twice appears twice.
        /// </summary>
        public void AddEdge(SDStorageFootprint edge)
        {
            Graph.Add(edge);
        }

        public void AddEdge(IEnumerable<SDStorageFootprint> edges)
        {
            Graph.AddRange(edges);
        }
    }
}
