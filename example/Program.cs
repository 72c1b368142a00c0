/*
 * Builds an in-memory storage setup and a daemon, then runs five demonstrations against them:
 * sending EMS autosupport messages by system name and by mapped drive, converting mapped drives
 * into storage graphs, listing host resources on a vserver, reading and planning changes to
 * SnapMirror retention rules, and looking up a restore snapshot locator under an alias name. The
 * storage fixture is filled completely, and SetAsProviders is called, before the daemon starts and
 * before any step runs. The daemon is stopped in a finally block, so it stops even when a step
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SnapDrive.Nsf.Core;
using SnapDrive.Nsf.Core.WindowsFileSystemFootprintHelper;
using SnapDrive.Nsf.Interfaces;
using SnapDrive.Stubs;

namespace SnapDrive.Example
{
    public static class Program
    {
        public static void Main()
        {
            StorageSystems storage = new StorageSystems();
            SDStorageSystemId vserver = new SDStorageSystemId { Identity = "vs1-uuid-5f1b", Mode = "Cluster" };
            // Both "vs1" and "vs1-mgmt" are bound to one SDStorageSystemId instance, so they
            // resolve to the same identity. "vs2" and "filer7" are separate systems, and filer7 is
            // the only one in Classic mode.
            storage.Systems["vs1"] = vserver;
            storage.Systems["vs1-mgmt"] = vserver;
            storage.Systems["vs2"] = new SDStorageSystemId { Identity = "vs2-uuid-77c0", Mode = "Cluster" };
            storage.Systems["filer7"] = new SDStorageSystemId { Identity = "filer7-0151", Mode = "Classic" };
            // Only \\vs1\projects has a backing volume (vol_projects on vs1), and both drives
            // mapped below point at this share.
            storage.Shares[@"\\vs1\projects"] = new StorageVolume { ResourceName = "vol_projects", StorageSystemName = "vs1" };
            SnapMirrorRelationship[] relationships = { Relationship("vol_projects"), Relationship("vol_home") };
            storage.Relationships.Add(new SnapMirrorRelationshipStatus { SnapMirrorRelationship = relationships[0], SnapMirrorPolicyName = "XDPDefault" });
            storage.Relationships.Add(new SnapMirrorRelationshipStatus { SnapMirrorRelationship = relationships[1], SnapMirrorPolicyName = "vault_daily" });
            // XDPDefault gets two rules: daily keeps 7, and weekly keeps 52, preserves snapshots
            // and warns at 40. vault_daily gets one rule: daily keeps 30. Counts are strings
            // because RetentionPolicyRule stores them that way.
            storage.Rules.Add(new RetentionPolicyRule { SnapMirrorPolicy = "XDPDefault", SnapLabel = "daily", NumberOfSnapsToKeep = "7" });
            storage.Rules.Add(new RetentionPolicyRule { SnapMirrorPolicy = "XDPDefault", SnapLabel = "weekly", NumberOfSnapsToKeep = "52", PreserveSnaps = true, WarnThreshold = "40" });
            storage.Rules.Add(new RetentionPolicyRule { SnapMirrorPolicy = "vault_daily", SnapLabel = "daily", NumberOfSnapsToKeep = "30" });
            storage.SetAsProviders();

            SnapDriveDaemon daemon = new SnapDriveDaemon();
            // The daemon reports two disks: a LUN on vs1 mounted at E:\ and a LUN on filer7
            // mounted at F:\.
            daemon.Disks.Add(new VDInfo { szFilerName = "vs1", szLunPath = "/vol/vol_sql/lun0", szMountPoint = @"E:\" });
            daemon.Disks.Add(new VDInfo { szFilerName = "filer7", szLunPath = "/vol/vol_exch/lun1", szMountPoint = @"F:\" });
            daemon.Start();
            // Y: and Z: map to the same share, so step 2 converts two host resources that are
            // backed by one volume.
            MappedDrives.Map("Y:", @"\\vs1\projects");
            MappedDrives.Map("Z:", @"\\vs1\projects");
            try
            {
                Console.WriteLine("1. EMS autosupport");
                // The three sends cover three ways of naming the target: a cluster-mode alias, a
                // Classic system name, and a drive resource with StorageSystemName left null.
                Print("   to vs1-mgmt (cluster-mode)", SendEms("vs1-mgmt", null));
                Print("   to filer7 (Classic)", SendEms("filer7", null));
                Print(@"   by drive Z:\", SendEms(null, new SDStorageResource { ResourceName = @"Z:\" }));
                // Lists what the storage stub recorded after all three sends; the next line does
                // the same for the daemon.
                foreach (SendEmsAutoSupportRequest message in storage.EmsMessages)
                {
                    Console.WriteLine("   storage received: {0} event {1} '{2}' from {3}", message.StorageSystem, message.EventId, message.EventDescription, message.ComputerName);
                }

                Console.WriteLine("   daemon received: {0}", string.Join(", ", daemon.AutosupportRequests.Select(request => request.StorageSystemName + " '" + request.AutosupportMessage.EventDesc + "'")));
                // This request has no StorageSystemName and no StorageResource, and its
                // AutosupportMessage keeps its defaults (null strings, zero numbers).
                Print("   invalid request", EmsAutosupportManager.SendEmsAutosupport(new SDAdminSendAutosupportRequest { AutosupportMessage = new AutosupportMessage() }));

                Console.WriteLine(@"2. Convert Y:\ and Z:\");
                Print(new WindowsFileSystemToStorageConverter().Convert(new[] { new SDStorageResource { ResourceName = @"Y:\" }, new SDStorageResource { ResourceName = @"Z:\" } }, false));
                Console.WriteLine("3. GetResources of localhost on vs1");
                Print(WindowsFileSystemToStorageConverter.GetResources("localhost", new[] { vserver }, null, false));

                Console.WriteLine("4. Retention policy rules");
                // Both relationships go in one request. Each returned info is printed as source
                // volume, policy name and rules.
                SDRetentionPolicyRuleGetResponse rules = SnapMirrorPolicyManager.SDRetentionPolicyRuleGet(new SDRetentionPolicyRuleGetRequest(relationships));
                foreach (RelationshipRetentionPolicyRuleInfo info in rules.RelationshipRetentionPolicyRuleInfo)
                {
                    Console.WriteLine("   {0}: {1}: {2}", info.SnapMirrorRelationship.SourceStorageLocation.StorageVolumeName, info.RetentionPolicyName, Describe(info.RetentionPolicyRules));
                }

                // "DAILY" differs from the stored daily label only in case, and "monthly" matches
                // no stored rule. Each resulting operation is printed as add or modify according
                // to its AddRule flag.
                RetentionPolicyRule[] requested = { new RetentionPolicyRule { SnapLabel = "DAILY", NumberOfSnapsToKeep = "14" }, new RetentionPolicyRule { SnapLabel = "monthly", NumberOfSnapsToKeep = "12" } };
                foreach (RetentionPolicyRuleOperation operation in SnapMirrorPolicyHelper.GetRetentionPolicyRuleOperationType(new SDRetentionPolicyRuleSetRequest { SnapMirrorRelationships = relationships, RetentionPolicyRules = requested }))
                {
                    Console.WriteLine("   set: {0} {1}", operation.AddRule ? "add" : "modify", Describe(new[] { operation.PolicyRule }));
                }

                Console.WriteLine("   attached for remove: {0}", Describe(SnapMirrorPolicyHelper.GetRetentionPolicyFromRelationship(new SDRetentionPolicyRuleRemoveRequest { SnapMirrorRelationships = relationships, RetentionPolicyRules = new[] { new RetentionPolicyRule { SnapLabel = "weekly" } } })));

                Console.WriteLine("5. Restore snapshot locator");
                SnapMirrorRestoreSnapshotLocatorDic locators = new SnapMirrorRestoreSnapshotLocatorDic();
                // The locator is stored under source vserver vs1 and looked up under vs1-mgmt,
                // which is an alias for the same identity. The line prints the stored snapshot
                // list or "not found".
                locators.Add(Locator("vs1"), new List<string> { "snapshot-uuid-on-vs2" });
                List<string> found;
                Console.WriteLine("   lookup by vs1-mgmt: {0}", locators.TryGetValue(Locator("vs1-mgmt"), out found) ? string.Join(", ", found) : "not found");
            }
            finally
            {
                daemon.Stop();
            }
        }

        /// <summary>
        /// Builds a vs1-to-vs2 relationship whose destination volume name adds "_dr"; for example,
        /// "vol_home" gives vs1/vol_home to vs2/vol_home_dr.
        /// </summary>
        private static SnapMirrorRelationship Relationship(string volume)
        {
            return new SnapMirrorRelationship
            {
                SourceStorageLocation = new StorageLocation { StorageSystemName = "vs1", StorageVolumeName = volume },
                DestinationStorageLocation = new StorageLocation { StorageSystemName = "vs2", StorageVolumeName = volume + "_dr" }
            };
        }

        /// <summary>
        /// The volume, snapshot name, null fourth argument and destination vs2/vol_projects_dr are
        /// all fixed. Locators built from "vs1" and "vs1-mgmt" therefore differ only in the source
        /// vserver name.
        /// </summary>
        private static SnapMirrorRestoreSnapshotLocator Locator(string sourceVserverName)
        {
            SnapMirrorRestoreSnapshotLocator locator = new SnapMirrorRestoreSnapshotLocator(sourceVserverName, "vol_projects", "daily.2026-12-10_0010", null);
            locator.DestinationVserverName = "vs2";
            locator.DestinationVolumeName = "vol_projects_dr";
            return locator;
        }

        /// <summary>
        /// Sends one fixed message (event 4, category Backup, log level 6) to whatever target the
        /// caller passes: a name, a resource, or both null.
        /// </summary>
        private static SDAdminSendAutosupportResponse SendEms(string storageSystemName, SDStorageResource storageResource)
        {
            AutosupportMessage message = new AutosupportMessage { AppVersion = "7.1", EventSource = "SnapDrive", EventDesc = "Backup completed", EventID = 4, Category = "Backup", LogLevel = 6 };
            return EmsAutosupportManager.SendEmsAutosupport(new SDAdminSendAutosupportRequest { StorageSystemName = storageSystemName, StorageResource = storageResource, AutosupportMessage = message });
        }

        /// <summary>
        /// Reads response.Message without a null check, so every response passed here must carry a
        /// message.
        /// </summary>
        private static void Print(string title, SDAdminSendAutosupportResponse response)
        {
            Console.WriteLine("{0}: SDError {1} {2}", title, response.Message.SDError, response.Message.Message);
        }

        /// <summary>
        /// Prints one line per graph, showing each edge as "host -&gt; storage on system" with
        /// edges separated by "; ".
        /// </summary>
        private static void Print(Dictionary<SDStorageResource, SDStorageObjectGraph> graphs)
        {
            foreach (SDStorageObjectGraph graph in graphs.Values)
            {
                Console.WriteLine("   {0}", string.Join("; ", graph.Graph.Select(edge => edge.HostResource.ResourceName + " -> " + edge.StorageResource.ResourceName + " on " + edge.StorageResource.StorageSystemName)));
            }
        }

        /// <summary>
        /// Renders each rule as policy/label keep count, for example "XDPDefault/daily keep 7". A
        /// rule with no SnapMirrorPolicy, such as the requested ones, prints as "/DAILY keep 14"
        /// because string.Format writes null as empty.
        /// </summary>
        private static string Describe(IEnumerable<RetentionPolicyRule> rules)
        {
            return string.Join(", ", rules.Select(rule => string.Format("{0}/{1} keep {2}", rule.SnapMirrorPolicy, rule.SnapLabel, rule.NumberOfSnapsToKeep)));
        }
    }
}
