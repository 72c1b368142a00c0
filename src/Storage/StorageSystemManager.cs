/*
 * Resolves a storage system name to its id through the factory's management service provider, and
 * reads the mode from that id.
 */
using SnapDrive.Nsf.Interfaces;

namespace SnapDrive.Nsf.Core.Storage
{
    public static class StorageSystemManager
    {
        public static SDStorageSystemId GetStorageSystemId(string storageSystemName)
        {
            return StorageServiceProviderFactory.StorageSystemManagementServiceProvider.GetStorageSystemId(storageSystemName);
        }

        public static string GetStorageSystemMode(string storageSystemName)
        {
            SDStorageSystemId storageSystemId = GetStorageSystemId(storageSystemName);
            // A null id yields a null mode instead of being dereferenced.
            return storageSystemId == null ? null : storageSystemId.Mode;
        }
    }
}
