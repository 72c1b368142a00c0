/*
 * Checks that SnapMirrorRestoreSnapshotLocator equality, and the dictionary keyed by it, treat two
 * names of one vserver as the same. vs1-mgmt resolves to the same storage system id as vs1 in the
 * Setup.Storage data the constructor installs, while vserver, volume, snapshot or version still
 * set locators apart. Locator fills the destination fields after construction.
 */
using System.Collections.Generic;
using SnapDrive.Nsf.Core;
using Xunit;

public class SnapMirrorRestoreSnapshotLocatorTests
{
    public SnapMirrorRestoreSnapshotLocatorTests()
    {
        Setup.Storage();
    }

    private static SnapMirrorRestoreSnapshotLocator Locator(string sourceVserverName, string sourceVolumeName = "vol_projects", string snapshotName = "daily.0001", string versionUuid = null)
    {
        SnapMirrorRestoreSnapshotLocator locator = new SnapMirrorRestoreSnapshotLocator(sourceVserverName, sourceVolumeName, snapshotName, versionUuid);
        locator.DestinationVserverName = "vs2";
        locator.DestinationVolumeName = "vol_projects_dr";
        return locator;
    }

    [Fact]
    public void DictionaryFindsTheLocatorByAnotherNameOfTheVserver()
    {
        List<string> snapshotUuids = new List<string> { "uuid-on-vs2" };
        SnapMirrorRestoreSnapshotLocatorDic locators = new SnapMirrorRestoreSnapshotLocatorDic();
        locators.Add(Locator("vs1"), snapshotUuids);
        Assert.Same(snapshotUuids, locators[Locator("vs1-mgmt")]);

        List<string> sourceOnlyUuids = new List<string> { "uuid-on-vs1" };
        // Looked up without destination fields, the vs1-mgmt alias finds the list added under the
        // source-only vs1 locator.
        locators.Add(new SnapMirrorRestoreSnapshotLocator("vs1", "vol_projects", "daily.0001", null), sourceOnlyUuids);
        Assert.Same(sourceOnlyUuids, locators[new SnapMirrorRestoreSnapshotLocator("vs1-mgmt", "vol_projects", "daily.0001", null)]);
    }

    [Fact]
    public void LocatorsDifferByVserverVolumeSnapshotOrVersion()
    {
        Assert.False(Locator("vs1").Equals(Locator("vs2")));
        Assert.False(Locator("vs1").Equals(Locator("vs1", "vol_home")));
        Assert.False(Locator("vs1").Equals(Locator("vs1", snapshotName: "daily.0002")));
        // A version on one side only makes two locators unequal, while matching versions compare
        // equal across vserver aliases.
        Assert.False(Locator("vs1", versionUuid: "v1").Equals(Locator("vs1")));
        Assert.True(Locator("vs1", versionUuid: "v1").Equals(Locator("vs1-mgmt", versionUuid: "v1")));
    }
}
