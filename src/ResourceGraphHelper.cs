/*
 * Builds host-to-storage graphs for a set of host resources and regroups them by storage system.
 * GetResourceGraphInfo fills ResourceGraphInfo from a new WindowsFileSystemToStorageConverter.
 * GetResourceGraphInfoPerStorageSystem takes such a result and lists every storage-side resource
 * under its system name.
 */
using System;
using System.Collections.Generic;
using SnapDrive.Nsf.Common.Logging;
using SnapDrive.Nsf.Core.WindowsFileSystemFootprintHelper;
using SnapDrive.Nsf.Interfaces;

namespace SnapDrive.Nsf.Core
{
    public class ResourceGraphInfo
    {
        public Dictionary<SDStorageResource, SDStorageObjectGraph> ResourceGraphs
        {
            get;
            set;
        }
    }

    public class StorageSystemResourceGraphInfo
    {
        public Dictionary<string, List<SDStorageResource>> StorageSystemResourceGraph
        {
            get;
            set;
        }
    }

    public static class ResourceGraphHelper
    {
        public static ResourceGraphInfo GetResourceGraphInfo(IEnumerable<SDStorageResource> resources, bool getFlexCloneLevel)
        {
            ResourceGraphInfo resourceGraphInfo = new ResourceGraphInfo();
            resourceGraphInfo.ResourceGraphs = new WindowsFileSystemToStorageConverter().Convert(resources, getFlexCloneLevel);
            return resourceGraphInfo;
        }

        public static StorageSystemResourceGraphInfo GetResourceGraphInfoPerStorageSystem(ResourceGraphInfo resourceGraphInfo)
        {
            try
            {
                NsfLogger.LogBeginFunction();
                // Keys compare ignoring case, so "VS1" and "vs1" share one list. Names are not
                // resolved to SDStorageSystemId, so aliases such as "vs1" and "vs1-mgmt" stay
                // separate keys.
                var storageSystemResourceGraph = new Dictionary<string, List<SDStorageResource>>(StringComparer.OrdinalIgnoreCase);
                foreach (SDStorageObjectGraph resourceGraph in resourceGraphInfo.ResourceGraphs.Values)
                {
                    foreach (SDStorageFootprint footprint in resourceGraph.Graph)
                    {
                        string storageSystemName = footprint.StorageResource.StorageSystemName;
                        // Footprints whose storage resource has no system name are dropped rather
                        // than grouped under an empty key.
                        if (string.IsNullOrEmpty(storageSystemName))
                        {
                            continue;
                        }

                        List<SDStorageResource> storageResources;
                        if (!storageSystemResourceGraph.TryGetValue(storageSystemName, out storageResources))
                        {
                            storageResources = new List<SDStorageResource>();
                            storageSystemResourceGraph.Add(storageSystemName, storageResources);
                        }

                        // Nothing is deduplicated: if two drives' graphs each end at vol_projects
                        // on vs1, the list for vs1 holds it twice.
                        storageResources.Add(footprint.StorageResource);
                    }
                }

                StorageSystemResourceGraphInfo storageSystemResourceGraphInfo = new StorageSystemResourceGraphInfo();
                storageSystemResourceGraphInfo.StorageSystemResourceGraph = storageSystemResourceGraph;
                return storageSystemResourceGraphInfo;
            }
            finally
            {
                NsfLogger.LogEndFunction();
            }
        }
    }
}
