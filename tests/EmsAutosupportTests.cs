/*
 * Drives EmsAutosupportManager.SendEmsAutosupport against the stubbed storage providers and the
 * local daemon, checking which path each target takes. A cluster-mode system gets the message
 * through the storage provider and a Classic one through the daemon, while a mapped drive is first
 * resolved to the system of its share. Each test instance calls Setup.Storage, which installs a
 * fresh StorageSystems as the static providers, so EmsMessages starts empty for every test; this
 * rests on the assembly-wide setting that turns off parallel tests.
 */
using System;
using SnapDrive.Nsf.Core;
using SnapDrive.Nsf.Interfaces;
using SnapDrive.Resources;
using SnapDrive.Stubs;
using Xunit;

public class EmsAutosupportTests
{
    private readonly StorageSystems storage = Setup.Storage();

    /// <summary>
    /// Sends one fixed message, addressed by storage system name or, when drive is given, by a
    /// storage resource naming that drive, and returns only the response's SDMessage.
    /// </summary>
    private static SDMessage Send(string storageSystemName, string drive = null)
    {
        AutosupportMessage message = new AutosupportMessage { AppVersion = "7.1", EventSource = "SnapDrive", EventDesc = "Backup completed", EventID = 4, Category = "Backup", LogLevel = 6, MessageGenerated = true };
        SDStorageResource resource = drive == null ? null : new SDStorageResource { ResourceName = drive };
        return EmsAutosupportManager.SendEmsAutosupport(new SDAdminSendAutosupportRequest { StorageSystemName = storageSystemName, StorageResource = resource, AutosupportMessage = message }).Message;
    }

    [Fact]
    public void ClusterModeSystemGetsTheMessageFromTheStorageProvider()
    {
        Assert.Equal(0, Send("vs1-mgmt").SDError);
        SendEmsAutoSupportRequest received = Assert.Single(storage.EmsMessages);
        // The provider request carries each AutosupportMessage field under its own name, plus the
        // local machine name as ComputerName.
        Assert.Equal(new object[] { "vs1-mgmt", "7.1", "SnapDrive", "Backup completed", 4, "Backup", 6, true, Environment.MachineName }, new object[] { received.StorageSystem, received.ApplicationVersion, received.EventSource, received.EventDescription, received.EventId, received.Category, received.LogLevel, received.AutoSupport, received.ComputerName });
    }

    [Fact]
    public void ClassicSystemGetsTheMessageFromTheDaemon()
    {
        var daemon = Setup.StartDaemon();
        try
        {
            Assert.Equal(0, Send("filer7").SDError);
            SDAdminSendAutosupportRequest received = Assert.Single(daemon.AutosupportRequests);
            Assert.Equal("filer7 Backup completed 4", received.StorageSystemName + " " + received.AutosupportMessage.EventDesc + " " + received.AutosupportMessage.EventID);
        }
        finally
        {
            daemon.Stop();
        }

        // filer7 is Classic, so nothing reaches the storage provider, and once the daemon has
        // stopped the same send fails with the code asserted below.
        Assert.Empty(storage.EmsMessages);
        Assert.Equal(102, Send("filer7").SDError);
    }

    [Fact]
    public void MappedDriveSendsToTheStorageSystemOfItsShare()
    {
        // Z: maps to \\vs1\projects, whose volume is on vs1, so the message goes to vs1 even
        // though no system name is given.
        Assert.Equal(0, Send(null, @"Z:\").SDError);
        Assert.Equal("vs1", Assert.Single(storage.EmsMessages).StorageSystem);
    }

    [Fact]
    public void ErrorsComeBackInTheResponse()
    {
        SDMessage noTarget = EmsAutosupportManager.SendEmsAutosupport(new SDAdminSendAutosupportRequest { AutosupportMessage = new AutosupportMessage() }).Message;
        Assert.NotEqual(0, noTarget.SDError);
        Assert.Equal(SDResources.INVALID_EMS_AUTOSUPPORT_REQUEST + Environment.NewLine + SDResources.CHECK_PARAMETERS, noTarget.Message);
        // An empty drive name is refused as invalid, and W: maps to a share no provider knows. X:
        // resolves to vs9, which the stub refuses with vs9 in its text, so nothing is recorded.
        Assert.StartsWith(SDResources.INVALID_EMS_AUTOSUPPORT_REQUEST, Send(null, "").Message);
        Assert.StartsWith(SDResources.EMS_STORAGE_SYSTEM_NOT_FOUND, Send(null, @"W:\").Message);

        SDMessage refused = Send(null, @"X:\");
        Assert.NotEqual(0, refused.SDError);
        Assert.StartsWith(SDResources.SENDING_EMS_AUTOSUPPORT_FAILED + Environment.NewLine, refused.Message);
        Assert.Contains("vs9", refused.Message);
        Assert.Empty(storage.EmsMessages);
    }
}
