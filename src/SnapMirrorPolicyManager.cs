/*
 * Returns the retention rules for each given SnapMirrorRelationship. It looks up each
 * relationship's policy and fetches the rules of all those policies in one call.
 * SnapMirrorPolicyHelper then matches rules to relationships and fills the response. Exceptions do
 * not leave the method; they are logged and turned into the response Message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SnapDrive.Nsf.Common.Logging;
using SnapDrive.Nsf.Core.Storage;
using SnapDrive.Nsf.Interfaces;

namespace SnapDrive.Nsf.Core
{
    public static class SnapMirrorPolicyManager
    {
        public static SDRetentionPolicyRuleGetResponse SDRetentionPolicyRuleGet(SDRetentionPolicyRuleGetRequest request)
        {
            SDRetentionPolicyRuleGetResponse response = new SDRetentionPolicyRuleGetResponse();
            try
            {
                NsfLogger.LogBeginFunction();
                SnapMirrorPolicyHelper.ValidateRequest(request);
                // Set only after validation passes; if validation throws, the catch block sets
                // Message instead.
                response.Message = new SDMessage();

                // ToList reads the statuses once, because they are enumerated for policy names and
                // again when rules are matched.
                List<SnapMirrorRelationshipStatus> relationshipStatusList = StorageServiceProviderFactory.SnapMirrorManagementServiceProvider.GetSnapMirrorRelationshipStatus(request.SnapMirrorRelationships).ToList();
                // Policy names are deduplicated ignoring case, so two relationships using
                // XDPDefault fetch it once; in the example, this requests XDPDefault and
                // vault_daily.
                GetRetentionPolicyResponse responseRetentionPolicy = StorageServiceProviderFactory.RetentionPolicyManagementServiceProvider.GetRetentionPolicy(relationshipStatusList.Select(status => status.SnapMirrorPolicyName).Distinct(StringComparer.OrdinalIgnoreCase));

                List<RelationshipRetentionPolicyRuleInfo> policyRuleInfoList = SnapMirrorPolicyHelper.GenerateRelationshipRetentionPolicyRuleInfo(relationshipStatusList, responseRetentionPolicy);
                SnapMirrorPolicyHelper.GenerateResponse(response, policyRuleInfoList);
            }
            catch (Exception ex)
            {
                NsfLogger.LogError(ex.ToString());
                response.Message = SnapMirrorPolicyHelper.GenerateErrorMessage(ex);
            }
            finally
            {
                NsfLogger.LogEndFunction();
            }

            return response;
        }
    }
}
