/*
 * Resolves CIFS share paths to their backing storage volumes. Each share becomes the root of a
 * one-edge graph that links it to the volume reported by the registered CIFS share provider.
 * Shares with no volume are left out of the result. CifsShareUtils only wraps a path into an
 * SDCIFSShare for such calls.
 */
using System.Collections.Generic;
using SnapDrive.Nsf.Common.Logging;
using SnapDrive.Nsf.Core.Storage;
using SnapDrive.Nsf.Interfaces;

namespace SnapDrive.Nsf.Core.CifsShareFootprintHelper
{
    public static class CifsShareUtils
    {
        /// <summary>
        /// Only ResourceName is set; IsMountedToDrive stays false and MountedDrive stays null.
        /// </summary>
        public static SDCIFSShare GetCifsShare(string sharePath)
        {
            SDCIFSShare cifsShare = new SDCIFSShare();
            cifsShare.ResourceName = sharePath;
            return cifsShare;
        }
    }

    public class CifsShareToStorageConverter : IHostToStorageConverter
    {
        public Dictionary<SDStorageResource, SDStorageObjectGraph> Convert(IEnumerable<SDStorageResource> hostResources, bool getFlexCloneLevel)
        {
            try
            {
                NsfLogger.LogBeginFunction();
                // Keys are the caller's own resource objects. SDStorageResource has no value
                // equality, so passing the same instance twice makes Add throw, while two separate
                // objects with the same path each get an entry.
                var cifsShareToStorageResourcesMap = new Dictionary<SDStorageResource, SDStorageObjectGraph>();
                foreach (SDStorageResource cifsShare in hostResources)
                {
                    // The provider must already be assigned in StorageServiceProviderFactory,
                    // because it is read here without a null check.
                    StorageVolume volume = StorageServiceProviderFactory.CifsShareManagementServiceProvider.GetCifsShareStorageVolume(cifsShare.ResourceName);
                    // A share with no volume is only traced, so the caller sees a missing key
                    // rather than an error.
                    if (volume == null)
                    {
                        NsfLogger.LogTrace(string.Format("No storage volume found for CIFS share {0}.", cifsShare.ResourceName));
                        continue;
                    }

                    var cifsShareToStorageResources = new SDStorageObjectGraph(cifsShare);
                    cifsShareToStorageResources.AddEdge(new SDStorageFootprint(cifsShare, volume));
                    cifsShareToStorageResourcesMap.Add(cifsShare, cifsShareToStorageResources);
                }

                return cifsShareToStorageResourcesMap;
            }
            finally
            {
                NsfLogger.LogEndFunction();
            }
        }
    }
}
