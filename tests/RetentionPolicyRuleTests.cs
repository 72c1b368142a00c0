/*
 * Tests SnapMirrorPolicyHelper and SnapMirrorPolicyManager in four areas: validation of get, set
 * and remove retention-rule requests, the rules found through each relationship's SnapMirror
 * policy, how a set request splits into add and modify operations, and how failures become
 * SDMessage errors. Refused asserts that an NsfException is thrown with exactly the given message.
 * Tests that read storage call Setup.Storage first, because the providers are static. The assembly
 * attribute below turns off parallel runs across the whole test assembly, so no test replaces
 * those providers while another is using them.
 */
using System;
using System.Linq;
using SnapDrive.Nsf.Core;
using SnapDrive.Nsf.Interfaces;
using SnapDrive.Resources;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RetentionPolicyRuleTests
{
    private static void Refused(string text, Action validate)
    {
        Assert.Equal(text, Assert.Throws<NsfException>(validate).Message);
    }

    [Fact]
    public void ValidateRequestRefusesIncompleteRequests()
    {
        SnapMirrorRelationship[] valid = { Setup.Relationship("vs1", "vol1", "vs2", "vol1_mirror") };
        // An absent request and an empty relationship list are refused alike, and an empty volume
        // name counts as missing just as a null system name does.
        Refused(SDResources.NO_SNAPMIRROR_RELATIONSHIP, () => SnapMirrorPolicyHelper.ValidateRequest((SDRetentionPolicyRuleGetRequest)null));
        Refused(SDResources.NO_SNAPMIRROR_RELATIONSHIP, () => SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleGetRequest(new SnapMirrorRelationship[0])));
        Refused(SDResources.SOURCESTORAGELOCATION_NOT_SPECIFIED, () => SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleGetRequest(new[] { Setup.Relationship("vs1", "", "vs2", "vol1_mirror") })));
        Refused(SDResources.DESTINATIONSTORAGELOCATION_NOT_SPECIFIED, () => SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleGetRequest(new[] { Setup.Relationship("vs1", "vol1", null, "vol1_mirror") })));

        // A set request with no relationships is refused, and a relationship with neither location
        // fails on the source first. Each rule needs both a label and a count, so a label alone is
        // refused, and WarnThreshold passes only with PreserveSnaps true.
        Refused(SDResources.NO_SNAPMIRROR_RELATIONSHIP, () => SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleSetRequest()));
        Refused(SDResources.SOURCESTORAGELOCATION_NOT_SPECIFIED, () => SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleSetRequest { SnapMirrorRelationships = new[] { new SnapMirrorRelationship() } }));
        Refused(SDResources.NO_SNAPMIRROR_RETENTIONRULE, () => SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleSetRequest { SnapMirrorRelationships = valid, RetentionPolicyRules = new[] { new RetentionPolicyRule { SnapLabel = "daily" } } }));
        Refused(SDResources.WARNTHRESHOLD_PRESERVE_ERROR, () => SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleSetRequest { SnapMirrorRelationships = valid, RetentionPolicyRules = new[] { new RetentionPolicyRule { SnapLabel = "daily", NumberOfSnapsToKeep = "7", PreserveSnaps = false, WarnThreshold = "5" } } }));
        SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleSetRequest { SnapMirrorRelationships = valid, RetentionPolicyRules = new[] { new RetentionPolicyRule { SnapLabel = "daily", NumberOfSnapsToKeep = "7", PreserveSnaps = true, WarnThreshold = "5" } } });

        // A remove request needs only each rule's label: a count without a label is refused, while
        // a label alone passes.
        Refused(SDResources.DESTINATIONSTORAGELOCATION_NOT_SPECIFIED, () => SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleRemoveRequest { SnapMirrorRelationships = new[] { Setup.Relationship("vs1", "vol1", "vs2", null) } }));
        Refused(SDResources.NO_SNAPMIRROR_RETENTIONRULE, () => SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleRemoveRequest { SnapMirrorRelationships = valid, RetentionPolicyRules = new[] { new RetentionPolicyRule { NumberOfSnapsToKeep = "7" } } }));
        SnapMirrorPolicyHelper.ValidateRequest(new SDRetentionPolicyRuleRemoveRequest { SnapMirrorRelationships = valid, RetentionPolicyRules = new[] { new RetentionPolicyRule { SnapLabel = "daily" } } });
    }

    [Fact]
    public void GetReturnsTheRulesOfEachRelationshipsPolicy()
    {
        Setup.Storage();
        // Each relationship yields its policy and that policy's rules. weekly is stored under
        // xdpdefault yet is still listed for XDPDefault, and a policy with no rules gives an empty
        // list rather than an error.
        SDRetentionPolicyRuleGetResponse response = SnapMirrorPolicyManager.SDRetentionPolicyRuleGet(new SDRetentionPolicyRuleGetRequest(new[] { Setup.Projects, Setup.Home, Setup.Scratch }));
        Assert.Equal(0, response.Message.SDError);
        Assert.Equal(new[] { "vol_projects XDPDefault: daily weekly", "vol_home vault_daily: daily", "vol_scratch no_rules: " }, response.RelationshipRetentionPolicyRuleInfo.Select(info => info.SnapMirrorRelationship.SourceStorageLocation.StorageVolumeName + " " + info.RetentionPolicyName + ": " + string.Join(" ", info.RetentionPolicyRules.Select(rule => rule.SnapLabel))));
    }

    [Fact]
    public void SetMarksExistingLabelsAsModifyAndNewOnesAsAddForEachPolicy()
    {
        Setup.Storage();
        RetentionPolicyRule[] rules = { new RetentionPolicyRule { SnapLabel = "DAILY", NumberOfSnapsToKeep = "14" }, new RetentionPolicyRule { SnapLabel = "monthly", NumberOfSnapsToKeep = "12" } };
        // Each rule is paired with each relationship's policy, relationship by relationship. DAILY
        // matches the stored daily label regardless of case, so it becomes a modify (AddRule
        // False) carrying the new count 14. monthly matches nothing and becomes an add.
        var operations = SnapMirrorPolicyHelper.GetRetentionPolicyRuleOperationType(new SDRetentionPolicyRuleSetRequest { SnapMirrorRelationships = new[] { Setup.Projects, Setup.Home }, RetentionPolicyRules = rules });
        Assert.Equal(new[] { "XDPDefault DAILY 14 False", "XDPDefault monthly 12 True", "vault_daily DAILY 14 False", "vault_daily monthly 12 True" }, operations.Select(operation => string.Join(" ", operation.PolicyRule.SnapMirrorPolicy, operation.PolicyRule.SnapLabel, operation.PolicyRule.NumberOfSnapsToKeep, operation.AddRule)));
    }

    [Fact]
    public void RemoveListsTheRulesAttachedToTheRelationships()
    {
        Setup.Storage();
        // All rules of the relationships' policies come back, not only the weekly label asked for.
        // Each keeps its policy name as stored, so the weekly rule shows xdpdefault in lower case.
        var rules = SnapMirrorPolicyHelper.GetRetentionPolicyFromRelationship(new SDRetentionPolicyRuleRemoveRequest { SnapMirrorRelationships = new[] { Setup.Projects, Setup.Home }, RetentionPolicyRules = new[] { new RetentionPolicyRule { SnapLabel = "weekly" } } });
        Assert.Equal(new[] { "XDPDefault daily", "xdpdefault weekly", "vault_daily daily" }, rules.Select(rule => rule.SnapMirrorPolicy + " " + rule.SnapLabel));
    }

    [Fact]
    public void FailuresBecomeErrorMessages()
    {
        Setup.Storage();
        SDRetentionPolicyRuleGetResponse response = new SDRetentionPolicyRuleGetResponse();
        // A null result is treated as a failure to reach the controller, and the response is given
        // no rule info.
        SnapMirrorPolicyHelper.GenerateResponse(response, null);
        Assert.Equal((int)SDErrorCode.FailedConnectControllerOperationError, response.Message.SDError);
        Assert.Null(response.RelationshipRetentionPolicyRuleInfo);

        // The exception's message and its second argument each take a line, followed by
        // CHECK_LOGS.
        SDMessage nsfError = SnapMirrorPolicyHelper.GenerateErrorMessage(new NsfException("failed", "retry"));
        Assert.NotEqual(0, nsfError.SDError);
        Assert.Equal(string.Join(Environment.NewLine, "failed", "retry", SDResources.CHECK_LOGS), nsfError.Message);

        // vol_gone matches no relationship the stub holds, so the policy lookup fails. The manager
        // then reports GETTING_SNAPMIRROR_POLICY_FAILED first and CHECK_LOGS last.
        SDMessage unknownRelationship = SnapMirrorPolicyManager.SDRetentionPolicyRuleGet(new SDRetentionPolicyRuleGetRequest(new[] { Setup.Relationship("vs1", "vol_gone", "vs2", "vol_gone_dr") })).Message;
        Assert.Equal((int)SDErrorCode.FailedConnectControllerOperationError, unknownRelationship.SDError);
        Assert.StartsWith(SDResources.GETTING_SNAPMIRROR_POLICY_FAILED + Environment.NewLine, unknownRelationship.Message);
        Assert.EndsWith(Environment.NewLine + SDResources.CHECK_LOGS, unknownRelationship.Message);
    }
}
