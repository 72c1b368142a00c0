/*
 * Maps Windows host volumes to graphs of the storage objects behind them, in two independent ways.
 * Convert resolves each host volume path to a CIFS share and passes the distinct shares to
 * CifsShareToStorageConverter. It then builds one graph per host volume: a volume-to-share edge,
 * followed by that share's own storage graph. GetResources asks the host disk management service
 * for its disks, keeps those on the requested C-mode or 7-mode storage systems (or every disk when
 * neither list is given), and builds one filesystem-to-LUN graph per kept disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SnapDrive.Nsf.Core.CifsShareFootprintHelper;
using SnapDrive.Nsf.Interfaces;
using SnapDrive.Nsf.Common.Logging;
using SnapDrive.Nsf.Common.Infrastructure.Utils;
using SnapDrive.Nsf.Common.Infrastructure;
using SnapDrive.Resources;
using SnapDrive.Nsf.Common.Configuration;
using SnapDrive.Nsf.Core.Storage;

namespace SnapDrive.Nsf.Core.WindowsFileSystemFootprintHelper
{
    public class WindowsFileSystemToStorageConverter : IHostToStorageConverter
    {
        #region IHostToStorageConverter Members

        /// <summary>
        /// Returns null, not an empty map, for null input. Host volumes whose share gets no entry
        /// back from the CIFS converter are left out of the result.
        /// </summary>
        public Dictionary<SDStorageResource, SDStorageObjectGraph> Convert(IEnumerable<SDStorageResource> hostResources, bool getFlexCloneLevel)
        {
            NsfLogger.LogBeginFunction();

            try
            {
                if (hostResources == null)
                {
                    return null;
                }

                //1. get CIFS share objects for the host vols
                var hostCifsShares                      = new List<SDStorageResource>();
                var cifsShareToHostVolsMap              = new Dictionary<SDStorageResource, string>();

                foreach (SDStorageResource hostVol in hostResources)
                {
                    String drivePath;
                    // One unresolvable volume path throws and aborts the whole batch; no partial
                    // result is returned.
                    bool bSucceeded = PathUtils.GetShareFromHostVolumePath(hostVol.ResourceName, out drivePath);
                    if (!bSucceeded)
                    {
                        throw new NsfException(String.Format(SDResources.INVALID_HOST_VOLUME, hostVol.ResourceName));
                    }

                    SDCIFSShare hostCifsShare = CifsShareUtils.GetCifsShare(drivePath);
                    // The share object records which host volume it is mounted under, so the
                    // storage side can relate it back to a drive.
                    hostCifsShare.IsMountedToDrive = true;
                    hostCifsShare.MountedDrive = hostVol.ResourceName;
                    // Shares are deduplicated by case-insensitive name, so the converter sees each
                    // share once. When two volumes sit on one share, the share kept is the first
                    // one built, and its MountedDrive names the first volume. The second volume
                    // still gets its own entry below.
                    var found = hostCifsShares.Find(res => (res.ResourceName.ToLower() == drivePath.ToLower()));
                    if (found == null)
                    {
                        hostCifsShares.Add(hostCifsShare);
                    }
                    // The lowercased share path is the join key for step 3. Keying by host volume
                    // means a repeated volume overwrites its earlier entry instead of throwing.
                    cifsShareToHostVolsMap[hostVol] = drivePath.ToLower();
                }

                //2. get storage resources for those CIFS shares
                var converter                               = new CifsShareToStorageConverter();
                var cifsShareToStorageResourcesMap          = converter.Convert(hostCifsShares, getFlexCloneLevel);

                //3. combine -- "hostVol => storage resource" is what's needed
                var hostVolToStorageResourcesMap            = new Dictionary<SDStorageResource, SDStorageObjectGraph>();
                foreach (var keyval in cifsShareToHostVolsMap)
                {
                    // FirstOrDefault on a dictionary yields a default KeyValuePair with a null Key
                    // when nothing matches. That is why the next line tests Key rather than the
                    // pair itself.
                    var matchedCifsShareToStorageResources  = cifsShareToStorageResourcesMap.Where(p => p.Key.ResourceName.ToLower() == keyval.Value.ToLower()).FirstOrDefault();
                    if (matchedCifsShareToStorageResources.Key != null)
                    {
                        // The graph is rooted at the host volume. Its first edge reaches the
                        // share, and the share's own graph is then appended when the converter
                        // supplied one. A share with no graph still yields a one-edge result.
                        var hostVolToStorageResources       = new SDStorageObjectGraph(keyval.Key);
                        var hostVolToCifsShare              = new SDStorageFootprint(keyval.Key, matchedCifsShareToStorageResources.Key);
                        hostVolToStorageResources.AddEdge(hostVolToCifsShare);
                        if (matchedCifsShareToStorageResources.Value != null && matchedCifsShareToStorageResources.Value.Graph != null) 
                        {
                            hostVolToStorageResources.AddEdge(matchedCifsShareToStorageResources.Value.Graph);
                        }
                        hostVolToStorageResourcesMap.Add(keyval.Key, hostVolToStorageResources);
                    }
                }

                return hostVolToStorageResourcesMap;
            }
            finally
            {
                NsfLogger.LogEndFunction();
            }
        }

        /// <summary>
        /// Only NsfException is caught: it is logged, and whatever has been gathered so far is
        /// returned. Other exceptions, such as failures of the storage-system-mode lookup, reach
        /// the caller.
        /// </summary>
        public static Dictionary<SDStorageResource, SDStorageObjectGraph> GetResources(string hostName, IEnumerable<SDStorageSystemId> storageSystemsCMode, IEnumerable<string> storageSystems7Mode, bool getFlexCloneLevel)
        {
            NsfLogger.LogBeginFunction();

            // Created before the try block so the same instance can be returned after a caught
            // NsfException.
            Dictionary<SDStorageResource, SDStorageObjectGraph> hostVolToStorageResourcesMap = new Dictionary<SDStorageResource, SDStorageObjectGraph>();

            try
            {
                GetDisksRequest request = new GetDisksRequest();
                request.Host = hostName;
                // Whether VMDK-backed disks are discovered comes from configuration, not from the
                // caller.
                request.GetDiskOnVmdks = SiConfigSettings.ShouldDiscoverVMDKs;
                request.GetFlexCloneLevel = getFlexCloneLevel;
                NsfLogger.LogTrace("ApplyStorageAttributes: BEFORE calling GetDisks()");
                SDAdaptor.HostDiskManagementServiceProvider proxyDiskMgmt = new SDAdaptor.HostDiskManagementServiceProvider();

                var getDisksResponse = proxyDiskMgmt.GetDisks(request);
                NsfLogger.LogTrace("ApplyStorageAttributes: AFTER calling GetDisks()");

                // This NsfException is caught by the handler below, so a failed enumeration
                // reaches the caller as an empty map plus an error log entry.
                if (getDisksResponse == null || getDisksResponse.Disks == null)
                {
                    throw new NsfException(SDResources.ENUM_DISKS_FAILED);
                }
                if (getDisksResponse.Disks.Count == 0)
                {
                    NsfLogger.LogTrace("getDisksResponse.Disks.Count = 0.");
                    return hostVolToStorageResourcesMap;
                }
                NsfLogger.LogTrace(string.Format("getDisksResponse.Disks = {0}", getDisksResponse.Disks.Count()));

                // A null or empty list switches its filter off. Only when both filters are off is
                // every disk accepted.
                bool bCheckCModeList = true;
                if (storageSystemsCMode == null || storageSystemsCMode.Count() <= 0)
                {
                    bCheckCModeList = false;
                    NsfLogger.LogTrace("bCheckCModeList = false");

                }
                else
                {
                    // Aggregate without a seed throws on an empty sequence; it is reached only
                    // after the list was checked as non-empty.
                    NsfLogger.LogTrace(string.Format("Specified C-Mode Storage System Identity: {0}", storageSystemsCMode.Select(storagesystem => storagesystem.Identity).Aggregate((identity, identityAppend) => identity + System.Environment.NewLine + identityAppend)));
                }

                bool bCheck7ModeList = true;
                if (storageSystems7Mode == null || storageSystems7Mode.Count() <= 0)
                {
                    bCheck7ModeList = false;
                    NsfLogger.LogTrace("bCheck7ModeList = false");
                }
                else
                {
                    NsfLogger.LogTrace(string.Format("Specified 7-Mode Storage System Identity: {0}", storageSystems7Mode.Aggregate((identity, identityAppend) => identity + System.Environment.NewLine + identityAppend)));
                }
                
                foreach (VDInfo vdInfo in getDisksResponse.Disks)
                {
                    // filerId stays null when the disk has no filer name or the lookup throws.
                    // Such a disk can then only be matched by name through the 7-mode list.
                    SDStorageSystemId filerId = null;
                    if (!string.IsNullOrEmpty(vdInfo.szFilerName))
                    {
                        NsfLogger.LogTrace(string.Format("vdInfo.szFilerName: {0}", vdInfo.szFilerName));
                        try
                        {
                            filerId = StorageSystemManager.GetStorageSystemId(vdInfo.szFilerName);
                        }
                        catch (Exception exception)
                        {
                            NsfLogger.LogTrace(string.Format("Failed to get StorageSystemId for {0}. Error: {1}", vdInfo.szFilerName, exception.Message));
                        }
                    }
                    else
                    {
                        NsfLogger.LogTrace("vdInfo.szFilerName is null or empty");
                    }

                    // Example: both lists null gives filerFound true, so no filtering happens.
                    // With either list given, the disk starts rejected and must match one of them.
                    var filerFound = !(bCheckCModeList || bCheck7ModeList);

                    if (!filerFound)
                    {
                        if (bCheckCModeList && (null != filerId) && filerId.IsValid)
                        {
                            // Matching uses the == operator of SDStorageSystemId and is attempted
                            // only for a non-null, valid id.
                            if (storageSystemsCMode.Where(storageSystemId => storageSystemId == filerId).Count() > 0)
                            {
                                filerFound = true;
                                NsfLogger.LogTrace("Found this in C-mode filer list");
                            }
                        }

                        if (!filerFound)
                        {
                            if (bCheck7ModeList)
                            {
                                // The 7-mode test compares the raw filer name ignoring case, so
                                // "Filer1" matches "filer1". It runs whenever the C-mode test did
                                // not already succeed.
                                if (storageSystems7Mode.Where(storageSystem => 0 == String.Compare(storageSystem, vdInfo.szFilerName, true)).Count() > 0)
                                {
                                    filerFound = true;
                                    NsfLogger.LogTrace("Found this in 7-mode filer list");
                                }
                            }                            
                        }
                    }

                    if (!filerFound) 
                    {
                        NsfLogger.LogTrace(String.Format("skip this filer - {0}", vdInfo.szFilerName));
                        continue;
                    }

                    SDFilesystem                fs                  = new SDFilesystem();
                    // The host-side filesystem and storage-side LUN are both filled from the same
                    // disk record. The LUN also receives the storage system mode looked up by
                    // filer name and the resolved id, which may be null.
                    SANLegacySupportUtils.SetSanStorageFootprintHostResource(fs, vdInfo);

                    SDStorageSystemLUN          lun                 = new SDStorageSystemLUN();
                    String                      storageSystemMode   = StorageSystemManager.GetStorageSystemMode(vdInfo.szFilerName);
                    SANLegacySupportUtils.SetSanStorageFootprintStorageSystemResource(lun, vdInfo, storageSystemMode, filerId);

                    // setting graph
                    SDStorageFootprint lunToFsFootprint     = new SDStorageFootprint(fs, lun);
                    // Each kept disk gives its own graph, rooted at the filesystem with a single
                    // edge to its LUN, keyed by that filesystem.
                    SDStorageObjectGraph fsToLunsGraph      = new SDStorageObjectGraph(fs);
                    fsToLunsGraph.AddEdge(lunToFsFootprint);
                    hostVolToStorageResourcesMap.Add(fs, fsToLunsGraph);

                }
                // An empty result with filters given is only traced, not treated as an error; the
                // caller receives an empty map.
                if (hostVolToStorageResourcesMap.Count() == 0)
                {
                    if ((storageSystemsCMode != null && storageSystemsCMode.Count() > 0) ||
                        (storageSystems7Mode != null && storageSystems7Mode.Count() > 0))
                    {
                        NsfLogger.LogTrace("There is no LUN on the specified storage systems.");
                    }
                }
            }
            catch (NsfException exception)
            {
                NsfLogger.LogError(string.Format("Catch an exception. Error code: {0}. Details: {1} ",
                    exception.ErrorCode, exception.Message));
            }
            finally
            {
                NsfLogger.LogEndFunction();
            }

            return hostVolToStorageResourcesMap;
        }
        #endregion
    }
}
