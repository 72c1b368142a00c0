/*
 * Builds the shared test setup: three named SnapMirror relationships, a StorageSystems stub filled
 * with systems, shares, relationships and rules and installed as the static storage providers,
 * four drive mappings, and a started daemon holding two host disks. Storage replaces the providers
 * on every call, so tests that need storage call it before acting. StartDaemon binds port 808 on
 * loopback, so each daemon must be stopped before the next one starts.
 */
using SnapDrive.Nsf.Interfaces;
using SnapDrive.Stubs;

public static class Setup
{
    /// <summary>
    /// These same objects go into the stub's relationship table, and tests pass them in requests.
    /// The stub matches relationships by system and volume name, ignoring case.
    /// </summary>
    public static readonly SnapMirrorRelationship Projects = Relationship("vs1", "vol_projects", "vs2", "vol_projects_dr");
    public static readonly SnapMirrorRelationship Home = Relationship("vs1", "vol_home", "vs2", "vol_home_dr");
    public static readonly SnapMirrorRelationship Scratch = Relationship("vs1", "vol_scratch", "vs2", "vol_scratch_dr");

    public static SnapMirrorRelationship Relationship(string sourceSystem, string sourceVolume, string destinationSystem, string destinationVolume)
    {
        return new SnapMirrorRelationship
        {
            SourceStorageLocation = new StorageLocation { StorageSystemName = sourceSystem, StorageVolumeName = sourceVolume },
            DestinationStorageLocation = new StorageLocation { StorageSystemName = destinationSystem, StorageVolumeName = destinationVolume }
        };
    }

    // vs1 (also vs1-mgmt) and vs2 in cluster mode, filer7 Classic; Y: and Z: on \\vs1\projects, X: on a volume of an
    // unknown vs9, W: on a share no storage system knows; three relationships, the last with a policy without rules.
    public static StorageSystems Storage()
    {
        StorageSystems storage = new StorageSystems();
        // vs1 and vs1-mgmt share one id object, so the alias resolves to the same vserver
        // identity, which the locator tests rely on.
        SDStorageSystemId vserver = new SDStorageSystemId { Identity = "vs1-uuid", Mode = "Cluster" };
        storage.Systems["vs1"] = vserver;
        storage.Systems["vs1-mgmt"] = vserver;
        storage.Systems["vs2"] = new SDStorageSystemId { Identity = "vs2-uuid", Mode = "Cluster" };
        storage.Systems["filer7"] = new SDStorageSystemId { Identity = "filer7-id", Mode = "Classic" };
        storage.Shares[@"\\vs1\projects"] = new StorageVolume { ResourceName = "vol_projects", StorageSystemName = "vs1" };
        // vs9 has a share but no entry in Systems, so an EMS send that resolves X: to vs9 is
        // refused by the stub.
        storage.Shares[@"\\vs9\lost"] = new StorageVolume { ResourceName = "vol_lost", StorageSystemName = "vs9" };
        storage.Relationships.Add(new SnapMirrorRelationshipStatus { SnapMirrorRelationship = Projects, SnapMirrorPolicyName = "XDPDefault" });
        storage.Relationships.Add(new SnapMirrorRelationshipStatus { SnapMirrorRelationship = Home, SnapMirrorPolicyName = "vault_daily" });
        storage.Relationships.Add(new SnapMirrorRelationshipStatus { SnapMirrorRelationship = Scratch, SnapMirrorPolicyName = "no_rules" });
        // The weekly rule's policy name differs from XDPDefault only in case, which exercises
        // case-insensitive policy matching in the get and remove tests.
        storage.Rules.Add(new RetentionPolicyRule { SnapMirrorPolicy = "XDPDefault", SnapLabel = "daily", NumberOfSnapsToKeep = "7" });
        storage.Rules.Add(new RetentionPolicyRule { SnapMirrorPolicy = "xdpdefault", SnapLabel = "weekly", NumberOfSnapsToKeep = "52" });
        storage.Rules.Add(new RetentionPolicyRule { SnapMirrorPolicy = "vault_daily", SnapLabel = "daily", NumberOfSnapsToKeep = "30" });
        storage.SetAsProviders();
        MappedDrives.Map("Y:", @"\\vs1\projects");
        MappedDrives.Map("Z:", @"\\vs1\projects");
        MappedDrives.Map("X:", @"\\vs9\lost");
        MappedDrives.Map("W:", @"\\nas\unknown");
        return storage;
    }

    public static SnapDriveDaemon StartDaemon()
    {
        SnapDriveDaemon daemon = new SnapDriveDaemon();
        // E: lies on vs1 (cluster mode) and F: on filer7 (Classic), so GetResources sees one disk
        // of each kind.
        daemon.Disks.Add(new VDInfo { szFilerName = "vs1", szLunPath = "/vol/vol_sql/lun0", szMountPoint = @"E:\" });
        daemon.Disks.Add(new VDInfo { szFilerName = "filer7", szLunPath = "/vol/vol_exch/lun1", szMountPoint = @"F:\" });
        daemon.Start();
        return daemon;
    }
}
