using System;
using SnapDrive.Nsf.Core;
using SnapDrive.Nsf.Interfaces;
using SnapDrive.Resources;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RetentionPolicyRuleTests
{
    private static SnapMirrorRelationship Relationship(string sourceSystem, string sourceVolume, string destinationSystem, string destinationVolume)
    {
        return new SnapMirrorRelationship
        {
            SourceStorageLocation = new StorageLocation { StorageSystemName = sourceSystem, StorageVolumeName = sourceVolume },
            DestinationStorageLocation = new StorageLocation { StorageSystemName = destinationSystem, StorageVolumeName = destinationVolume }
        };
    }

    private static void Refused(string text, Action validate)
    {
        Assert.Equal(text, Assert.Throws<NsfException>(validate).Message);
    }

    [Fact]
    public void ValidateRequestRefusesIncompleteRequests()
    {
        SnapMirrorRelationship[] valid = { Relationship("vs1", "vol1", "vs2", "vol1_mirror") };
        Refused(SDResources.NO_SNAPMIRROR_RELATIONSHIP, () => SnapMirrorPolicyHelper.ValidateRequest((SDRetentionPolicyRuleGetRequest)null));
        Refused(SDResources.NO_SNAPMIRROR_RELATIONSHIP, () => SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleGetRequest(new SnapMirrorRelationship[0])));
        Refused(SDResources.SOURCESTORAGELOCATION_NOT_SPECIFIED, () => SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleGetRequest(new[] { Relationship("vs1", "", "vs2", "vol1_mirror") })));
        Refused(SDResources.DESTINATIONSTORAGELOCATION_NOT_SPECIFIED, () => SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleGetRequest(new[] { Relationship("vs1", "vol1", null, "vol1_mirror") })));

        Refused(SDResources.NO_SNAPMIRROR_RELATIONSHIP, () => SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleSetRequest()));
        Refused(SDResources.SOURCESTORAGELOCATION_NOT_SPECIFIED, () => SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleSetRequest { SnapMirrorRelationships = new[] { new SnapMirrorRelationship() } }));
        Refused(SDResources.NO_SNAPMIRROR_RETENTIONRULE, () => SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleSetRequest { SnapMirrorRelationships = valid, RetentionPolicyRules = new[] { new RetentionPolicyRule { SnapLabel = "daily" } } }));
        Refused(SDResources.WARNTHRESHOLD_PRESERVE_ERROR, () => SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleSetRequest { SnapMirrorRelationships = valid, RetentionPolicyRules = new[] { new RetentionPolicyRule { SnapLabel = "daily", NumberOfSnapsToKeep = "7", PreserveSnaps = false, WarnThreshold = "5" } } }));
        SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleSetRequest { SnapMirrorRelationships = valid, RetentionPolicyRules = new[] { new RetentionPolicyRule { SnapLabel = "daily", NumberOfSnapsToKeep = "7", PreserveSnaps = true, WarnThreshold = "5" } } });

        Refused(SDResources.DESTINATIONSTORAGELOCATION_NOT_SPECIFIED, () => SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleRemoveRequest { SnapMirrorRelationships = new[] { Relationship("vs1", "vol1", "vs2", null) } }));
        Refused(SDResources.NO_SNAPMIRROR_RETENTIONRULE, () => SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleRemoveRequest { SnapMirrorRelationships = valid, RetentionPolicyRules = new[] { new RetentionPolicyRule { NumberOfSnapsToKeep = "7" } } }));
        SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleRemoveRequest { SnapMirrorRelationships = valid, RetentionPolicyRules = new[] { new RetentionPolicyRule { SnapLabel = "daily" } } });
    }
}
