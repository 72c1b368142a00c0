/*
 * Checks how host drives are traced to storage. WindowsFileSystemToStorageConverter.Convert
 * follows a mapped drive through its CIFS share to the volume. GetResources takes the host's LUN
 * disks from the local daemon and filters them by storage system id or name. Describe flattens
 * each result into "resource > edge@system" text, so a whole graph compares as one string.
 */
using System.Collections.Generic;
using System.Linq;
using SnapDrive.Nsf.Core.WindowsFileSystemFootprintHelper;
using SnapDrive.Nsf.Interfaces;
using SnapDrive.Resources;
using Xunit;

public class HostToStorageTests
{
    public HostToStorageTests()
    {
        Setup.Storage();
    }

    private static IEnumerable<string> Describe(Dictionary<SDStorageResource, SDStorageObjectGraph> graphs)
    {
        return graphs.Select(graph => graph.Key.ResourceName + string.Concat(graph.Value.Graph.Select(edge => " > " + edge.StorageResource.ResourceName + "@" + edge.StorageResource.StorageSystemName)));
    }

    [Fact]
    public void ConvertLeadsEachDriveThroughItsShareToTheVolume()
    {
        var graphs = new WindowsFileSystemToStorageConverter().Convert(new[] { new SDStorageResource { ResourceName = @"Y:\" }, new SDStorageResource { ResourceName = @"Z:\" } }, false);
        // The share edge carries no storage system name, hence the bare "@" after \\vs1\projects;
        // two drives on one share still give two graphs.
        Assert.Equal(new[] { @"Y:\ > \\vs1\projects@ > vol_projects@vs1", @"Z:\ > \\vs1\projects@ > vol_projects@vs1" }, Describe(graphs));

        // V: is never mapped in Setup, so Convert throws with the drive formatted into
        // INVALID_HOST_VOLUME.
        NsfException unmapped = Assert.Throws<NsfException>(() => new WindowsFileSystemToStorageConverter().Convert(new[] { new SDStorageResource { ResourceName = @"V:\" } }, false));
        Assert.Equal(string.Format(SDResources.INVALID_HOST_VOLUME, @"V:\"), unmapped.Message);
    }

    [Fact]
    public void GetResourcesKeepsTheLunsOfTheStorageSystemsAskedFor()
    {
        var daemon = Setup.StartDaemon();
        try
        {
            var all = WindowsFileSystemToStorageConverter.GetResources("localhost", null, null, false);
            Assert.Equal(new[] { @"E:\ > /vol/vol_sql/lun0@vs1", @"F:\ > /vol/vol_exch/lun1@filer7" }, Describe(all));
            SDStorageSystemLUN lun = (SDStorageSystemLUN)all.Values.Last().Graph.Single().StorageResource;
            // F: is on filer7, so its LUN takes the Classic mode and the filer7-id identity from
            // the storage system table.
            Assert.Equal("Classic filer7-id", lun.StorageSystemMode + " " + lun.StorageSystemId.Identity);

            // Filters match regardless of case: the id VS1-UUID keeps only E:, and the name FILER7
            // keeps only F:. An id and a name that match no disk leave an empty result.
            Assert.Equal(@"E:\", WindowsFileSystemToStorageConverter.GetResources("localhost", new[] { new SDStorageSystemId { Identity = "VS1-UUID" } }, null, false).Keys.Single().ResourceName);
            Assert.Equal(@"F:\", WindowsFileSystemToStorageConverter.GetResources("localhost", null, new[] { "FILER7" }, false).Keys.Single().ResourceName);
            Assert.Empty(WindowsFileSystemToStorageConverter.GetResources("localhost", new[] { new SDStorageSystemId { Identity = "vs2-uuid" } }, new[] { "filer9" }, false));
        }
        finally
        {
            daemon.Stop();
        }
    }
}
