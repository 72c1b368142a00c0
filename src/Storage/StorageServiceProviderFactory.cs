/*
 * Declares the storage-side service interfaces and a static registry holding one implementation of
 * each. The slots are process-wide, null until assigned and replaceable at any time.
 * CifsShareToStorageConverter and SnapMirrorPolicyManager read them without null checks, so the
 * slots must be set before those run.
 */
using System.Collections.Generic;
using SnapDrive.Nsf.Interfaces;

namespace SnapDrive.Nsf.Core.Storage
{
    public interface IEmsAsupManagementServiceProvider
    {
        SendEmsAutoSupportResponse SendEmsAutoSupport(SendEmsAutoSupportRequest request);
    }

    public interface IStorageSystemManagementServiceProvider
    {
        SDStorageSystemId GetStorageSystemId(string storageSystemName);
    }

    public interface ICifsShareManagementServiceProvider
    {
        /// <summary>
        /// CifsShareToStorageConverter treats a null result as no backing volume and skips the
        /// share.
        /// </summary>
        StorageVolume GetCifsShareStorageVolume(string sharePath);
    }

    public interface ISnapMirrorManagementServiceProvider
    {
        IEnumerable<SnapMirrorRelationshipStatus> GetSnapMirrorRelationshipStatus(IEnumerable<SnapMirrorRelationship> relationships);
    }

    public interface IRetentionPolicyManagementServiceProvider
    {
        /// <summary>
        /// Takes several policy names in one call; SnapMirrorPolicyManager passes them already
        /// deduplicated.
        /// </summary>
        GetRetentionPolicyResponse GetRetentionPolicy(IEnumerable<string> policyNames);
    }

    public static class StorageServiceProviderFactory
    {
        public static IEmsAsupManagementServiceProvider EmsAsupManagementServiceProvider
        {
            get;
            set;
        }

        public static IStorageSystemManagementServiceProvider StorageSystemManagementServiceProvider
        {
            get;
            set;
        }

        public static ICifsShareManagementServiceProvider CifsShareManagementServiceProvider
        {
            get;
            set;
        }

        public static ISnapMirrorManagementServiceProvider SnapMirrorManagementServiceProvider
        {
            get;
            set;
        }

        public static IRetentionPolicyManagementServiceProvider RetentionPolicyManagementServiceProvider
        {
            get;
            set;
        }
    }
}
