/*
 * Validates the get, set and remove requests for SnapMirror retention policy rules, and builds the
 * results and error messages for them. Each check throws an NsfException at the first missing
 * field. GenerateRelationshipRetentionPolicyRuleInfo matches the rules that come back from the
 * controller to each relationship by policy name, and GenerateResponse folds that list into a get
 * response. The set and remove helpers first run a full get through SnapMirrorPolicyManager. They
 * then either pair every requested rule with every policy found, marked as add or update, or
 * flatten the rules to remove. Every method logs its begin and end inside try/finally, so the end
 * is logged even when it throws or returns early.
 */
namespace SnapDrive.Nsf.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using SnapDrive.Nsf.Common.Logging;
    using SnapDrive.Nsf.Interfaces;

    /// <summary>
    /// The class of helper to process retention policy rules.
    /// </summary>
    public class SnapMirrorPolicyHelper
    {
        #region Internal Functions

        /// <summary>
        /// Validate request for get action.
        /// </summary>
        /// <param name="request">Request parameters passed by user.</param>
        public static void ValidateRequest(SDRetentionPolicyRuleGetRequest request)
        {
            // The finally block logs the end of the function on both the normal path and the throw
            // path, so the begin and end log entries stay paired.
            try
            {
                NsfLogger.LogBeginFunction();
                // A null request, a null list or an empty list are all rejected with the same
                // error. Count() is never negative, so "<= 0" only catches the empty case.
                if (request == null || request.SnapMirrorRelationships == null || request.SnapMirrorRelationships.Count() <= 0)
                {
                    NsfLogger.LogError("No SnapMirror relationship is specified.");
                    throw new NsfException(Resources.SDResources.NO_SNAPMIRROR_RELATIONSHIP);
                }

                // The relationships are checked in order and the first bad one throws, so a
                // request with several bad relationships reports only the first. A source missing
                // either its system or its volume name fails here before the destination is looked
                // at.
                foreach (var relationship in request.SnapMirrorRelationships)
                {
                    if (relationship.SourceStorageLocation == null || string.IsNullOrEmpty(relationship.SourceStorageLocation.StorageSystemName) || string.IsNullOrEmpty(relationship.SourceStorageLocation.StorageVolumeName))
                    {
                        NsfLogger.LogTrace("The source storage system or volume name in the relationship is not specified.");
                        throw new NsfException(Resources.SDResources.SOURCESTORAGELOCATION_NOT_SPECIFIED);
                    }

                    if (relationship.DestinationStorageLocation == null || string.IsNullOrEmpty(relationship.DestinationStorageLocation.StorageSystemName) || string.IsNullOrEmpty(relationship.DestinationStorageLocation.StorageVolumeName))
                    {
                        NsfLogger.LogTrace("The destination storage system or volume name in the relationship is not specified.");
                        throw new NsfException(Resources.SDResources.DESTINATIONSTORAGELOCATION_NOT_SPECIFIED);
                    }
                }
            }

            finally
            {
                NsfLogger.LogEndFunction();
            }
        }

        /// <summary>
        /// Validate request for set action.
        /// </summary>
        /// <param name="request">Request parameters passed by user.</param>
        public static void ValidateRequest(SDRetentionPolicyRuleSetRequest request)
        {
            // Applies the same relationship checks as the get overload, then adds checks on the
            // rules being set.
            try
            {
                NsfLogger.LogBeginFunction();
                if (request == null || request.SnapMirrorRelationships == null || request.SnapMirrorRelationships.Count() <= 0)
                {
                    NsfLogger.LogError("No SnapMirror relationship is specified.");
                    throw new NsfException(Resources.SDResources.NO_SNAPMIRROR_RELATIONSHIP);
                }

                foreach (var relationship in request.SnapMirrorRelationships)
                {
                    if (relationship.SourceStorageLocation == null || string.IsNullOrEmpty(relationship.SourceStorageLocation.StorageSystemName) || string.IsNullOrEmpty(relationship.SourceStorageLocation.StorageVolumeName))
                    {
                        NsfLogger.LogTrace("The source storage system or volume name in the relationship is not specified.");
                        throw new NsfException(Resources.SDResources.SOURCESTORAGELOCATION_NOT_SPECIFIED);
                    }

                    if (relationship.DestinationStorageLocation == null || string.IsNullOrEmpty(relationship.DestinationStorageLocation.StorageSystemName) || string.IsNullOrEmpty(relationship.DestinationStorageLocation.StorageVolumeName))
                    {
                        NsfLogger.LogTrace("The destination storage system or volume name in the relationship is not specified.");
                        throw new NsfException(Resources.SDResources.DESTINATIONSTORAGELOCATION_NOT_SPECIFIED);
                    }
                }

                // The whole request is rejected if any one rule lacks a SnapLabel or a
                // NumberOfSnapsToKeep. For example, three rules where only the second has an empty
                // count still throw the same "no rule specified" error as an empty list.
                if (request.RetentionPolicyRules == null || request.RetentionPolicyRules.Count() == 0 || request.RetentionPolicyRules.Where(rule => string.IsNullOrEmpty(rule.SnapLabel) || string.IsNullOrEmpty(rule.NumberOfSnapsToKeep)).Count() > 0)
                {
                    NsfLogger.LogError("No SnapMirror retention policy rule is specified.");
                    throw new NsfException(Resources.SDResources.NO_SNAPMIRROR_RETENTIONRULE);
                }

                foreach (var retentionPolicyRule in request.RetentionPolicyRules)
                {
                    // WarnThreshold is refused only when PreserveSnaps is explicitly false. A null
                    // PreserveSnaps lets a WarnThreshold through, and so does true.
                    if (retentionPolicyRule.PreserveSnaps != null && !retentionPolicyRule.PreserveSnaps.Value && !string.IsNullOrEmpty(retentionPolicyRule.WarnThreshold))
                    {
                        NsfLogger.LogError(string.Format("The parameter \"WarnThreshold\" is not supported for policy {0} when the \"Preserve\" is not specified.", retentionPolicyRule.SnapLabel));
                        throw new NsfException(Resources.SDResources.WARNTHRESHOLD_PRESERVE_ERROR);
                    }
                }
            }

            finally
            {
                NsfLogger.LogEndFunction();
            }
        }

        /// <summary>
        /// Validate request for remove action.
        /// </summary>
        /// <param name="request">Request parameters passed by user.</param>
        public static void ValidateRequest(SDRetentionPolicyRuleRemoveRequest request)
        {
            // Applies the same relationship checks as the get overload. A rule to remove needs
            // only its SnapLabel, because nothing else is needed to find it.
            try
            {
                NsfLogger.LogBeginFunction();
                if (request == null || request.SnapMirrorRelationships == null || request.SnapMirrorRelationships.Count() <= 0)
                {
                    NsfLogger.LogError("No SnapMirror relationship is specified.");
                    throw new NsfException(Resources.SDResources.NO_SNAPMIRROR_RELATIONSHIP);
                }

                foreach (var relationship in request.SnapMirrorRelationships)
                {
                    if (relationship.SourceStorageLocation == null || string.IsNullOrEmpty(relationship.SourceStorageLocation.StorageSystemName) || string.IsNullOrEmpty(relationship.SourceStorageLocation.StorageVolumeName))
                    {
                        NsfLogger.LogTrace("The source storage system or volume name in the relationship is not specified.");
                        throw new NsfException(Resources.SDResources.SOURCESTORAGELOCATION_NOT_SPECIFIED);
                    }

                    if (relationship.DestinationStorageLocation == null || string.IsNullOrEmpty(relationship.DestinationStorageLocation.StorageSystemName) || string.IsNullOrEmpty(relationship.DestinationStorageLocation.StorageVolumeName))
                    {
                        NsfLogger.LogTrace("The destination storage system or volume name in the relationship is not specified.");
                        throw new NsfException(Resources.SDResources.DESTINATIONSTORAGELOCATION_NOT_SPECIFIED);
                    }
                }

                // Any rule with an empty SnapLabel fails the whole request, and it gets the same
                // error as an empty rule list.
                if (request.RetentionPolicyRules == null || request.RetentionPolicyRules.Count() == 0 || request.RetentionPolicyRules.Where(rule => string.IsNullOrEmpty(rule.SnapLabel)).Count() > 0)
                {
                    NsfLogger.LogError("No SnapMirror retention policy rule is specified.");
                    throw new NsfException(Resources.SDResources.NO_SNAPMIRROR_RETENTIONRULE);
                }
            }

            finally
            {
                NsfLogger.LogEndFunction();
            }
        }

        /// <summary>
        /// Generate the RelationshipRetentionPolicyRuleInfo array for each relationship.
        /// </summary>
        /// <param name="relationshipStatusList">The array of relationship status.</param>
        /// <param name="responseRetentionPolicy">Response of GetSnapMirrorPolicy.</param>
        /// <returns>The array of RelationshipRetentionPolicyRuleInfo.</returns>
        public static List<RelationshipRetentionPolicyRuleInfo> GenerateRelationshipRetentionPolicyRuleInfo(IEnumerable<SnapMirrorRelationshipStatus> relationshipStatusList, GetRetentionPolicyResponse responseRetentionPolicy)
        {
            // Returns null when the controller call produced no result or reported an error.
            // Otherwise it returns exactly one entry per relationship status, in input order.
            try
            {
                NsfLogger.LogBeginFunction();
                // The null return here is what GenerateResponse treats as a failed controller
                // call.
                if (responseRetentionPolicy == null || responseRetentionPolicy.Result == null || responseRetentionPolicy.Result.SDError != 0)
                {
                    NsfLogger.LogError("Nothing or error is returned from GetSnapMirrorPolicy.");
                    return null;
                }

                List<RelationshipRetentionPolicyRuleInfo> retentionPolicyList = new List<RelationshipRetentionPolicyRuleInfo>();
                if (responseRetentionPolicy.PolicyRules != null)
                {
                    foreach (var relationshipStatus in relationshipStatusList)
                    {
                        RelationshipRetentionPolicyRuleInfo policyRuleInfo = new RelationshipRetentionPolicyRuleInfo();
                        // Every entry points to the same Result object from the policy response. A
                        // change made to one entry's Result is seen in all of them.
                        policyRuleInfo.Result = responseRetentionPolicy.Result;
                        policyRuleInfo.SnapMirrorRelationship = relationshipStatus.SnapMirrorRelationship;
                        policyRuleInfo.RetentionPolicyName = relationshipStatus.SnapMirrorPolicyName;
                        // Picks the rules whose SnapMirrorPolicy equals the relationship's policy
                        // name, ignoring case. Two relationships that share a policy each get
                        // their own array holding the same rules. A relationship whose policy has
                        // no rules gets an empty array, not null.
                        policyRuleInfo.RetentionPolicyRules = responseRetentionPolicy.PolicyRules.Where(policy => string.Compare(policy.SnapMirrorPolicy, relationshipStatus.SnapMirrorPolicyName, true) == 0).ToArray();
                        retentionPolicyList.Add(policyRuleInfo);
                    }
                }
                else
                {
                    NsfLogger.LogTrace("No policy rules exist for the relationships.");
                    // When the response carries no rule list at all, each relationship still gets
                    // an entry, but its RetentionPolicyRules is null rather than empty.
                    foreach (var relationshipStatus in relationshipStatusList)
                    {
                        RelationshipRetentionPolicyRuleInfo policyRuleInfo = new RelationshipRetentionPolicyRuleInfo();
                        policyRuleInfo.Result = responseRetentionPolicy.Result;
                        policyRuleInfo.SnapMirrorRelationship = relationshipStatus.SnapMirrorRelationship;
                        policyRuleInfo.RetentionPolicyName = relationshipStatus.SnapMirrorPolicyName;
                        policyRuleInfo.RetentionPolicyRules = null;
                        retentionPolicyList.Add(policyRuleInfo);
                    }
                }

                return retentionPolicyList;
            }

            finally
            {
                NsfLogger.LogEndFunction();
            }
        }

        /// <summary>
        /// Generate the response info for get action.
        /// </summary>
        /// <param name="response">Response parameters to be returned.</param>
        /// <param name="policyRuleInfoList">Response of GetSnapMirrorPolicy.</param>
        public static void GenerateResponse(SDRetentionPolicyRuleGetResponse response, List<RelationshipRetentionPolicyRuleInfo> policyRuleInfoList)
        {
            // A null list is read as a failed controller call and becomes a generic error.
            // Otherwise the list is copied into the response as an array.
            try
            {
                NsfLogger.LogBeginFunction();
                if (policyRuleInfoList == null)
                {
                    // Creates a Message only when none exists, so a Message object already on the
                    // response is kept and its fields are overwritten.
                    if (response.Message == null)
                    {
                        response.Message = new SDMessage();
                    }

                    response.Message.SDError = (int)SDErrorCode.FailedConnectControllerOperationError;
                    response.Message.Message = string.Format("{0}{1}{2}", Resources.SDResources.GETTING_SNAPMIRROR_POLICY_FAILED, Environment.NewLine, Resources.SDResources.CHECK_LOGS);
                    response.RelationshipRetentionPolicyRuleInfo = null;
                }
                else
                {
                    // Only the first entry with a nonzero SDError is copied into response.Message.
                    // Later errors are dropped, and with no errors response.Message is left as it
                    // was.
                    foreach (var policyRuleInfo in policyRuleInfoList)
                    {
                        if (policyRuleInfo.Result != null && policyRuleInfo.Result.SDError != 0)
                        {
                            response.Message = policyRuleInfo.Result;
                            break;
                        }
                    }

                    response.RelationshipRetentionPolicyRuleInfo = policyRuleInfoList.ToArray();
                }
            }

            finally
            {
                NsfLogger.LogEndFunction();
            }
        }

        /// <summary>
        /// Generate the error message based on the exception.
        /// </summary>
        /// <param name="ex">The exception to be handled.</param>
        /// <returns>The error message.</returns>
        public static SDMessage GenerateErrorMessage(Exception ex)
        {
            // Every path ends in a message that carries the CHECK_LOGS text on a new line after
            // it.
            try
            {
                NsfLogger.LogBeginFunction();
                SDMessage errorMessage = new SDMessage();
                NsfException nsfException = ex as NsfException;
                if (nsfException != null)
                {
                    // NsfException is assigned straight to an SDMessage, so its own SDError and
                    // Message are kept. Because this is a reference assignment, the CHECK_LOGS
                    // suffix below is written onto the exception object itself.
                    errorMessage = nsfException;
                }
                else
                {
                    // Any other exception is mapped to FailedConnectControllerOperationError. Its
                    // text is the policy-retrieval failure message followed by the exception
                    // description from NsfException.GetErrorDescription.
                    errorMessage.SDError = (int)SDErrorCode.FailedConnectControllerOperationError;
                    errorMessage.Message = string.Format("{0}{1}{2}", Resources.SDResources.GETTING_SNAPMIRROR_POLICY_FAILED, Environment.NewLine, NsfException.GetErrorDescription(ex, false));
                }

                errorMessage.Message = errorMessage.Message + Environment.NewLine + Resources.SDResources.CHECK_LOGS;

                return errorMessage;
            }

            finally
            {
                NsfLogger.LogEndFunction();
            }
        }

        /// <summary>
        /// Retrieve the operation type for each rule needed to be added or updated.
        /// </summary>
        /// <param name="request">Request parameters passed by user.</param>
        /// <returns>The list of RetentionPolicyRuleOperation.</returns>
        public static List<RetentionPolicyRuleOperation> GetRetentionPolicyRuleOperationType(SDRetentionPolicyRuleSetRequest request)
        {
            // The list is created before the try block and returned after the finally block. An
            // early null return still runs the finally block.
            List<RetentionPolicyRuleOperation> ruleOperationList = new List<RetentionPolicyRuleOperation>();
            try
            {
                NsfLogger.LogBeginFunction();
                // Runs a full get for the same relationships so that each requested rule can be
                // compared with the rules its policy already holds.
                SDRetentionPolicyRuleGetRequest getRequest = new SDRetentionPolicyRuleGetRequest(request.SnapMirrorRelationships);
                SDRetentionPolicyRuleGetResponse getResponse = SnapMirrorPolicyManager.SDRetentionPolicyRuleGet(getRequest);
                // Any error or missing message on the get stops the method with null rather than a
                // partial list.
                if (getResponse == null || getResponse.Message == null || getResponse.Message.SDError != 0)
                {
                    NsfLogger.LogTrace("Failed to get retention policy rules.");
                    return null;
                }

                // Keyed by policy name with the default case-sensitive string comparer.
                // Relationships sharing a policy add it only once, and the first entry seen
                // supplies its rules. Entries whose own Result is missing or has an error are
                // skipped.
                Dictionary<string, List<RetentionPolicyRule>> retentionPolicyList = new Dictionary<string, List<RetentionPolicyRule>>();
                foreach (var ruleInfo in getResponse.RelationshipRetentionPolicyRuleInfo)
                {
                    if (ruleInfo.Result != null && ruleInfo.Result.SDError == 0)
                    {
                        if (!retentionPolicyList.ContainsKey(ruleInfo.RetentionPolicyName))
                        {
                            retentionPolicyList.Add(ruleInfo.RetentionPolicyName, ruleInfo.RetentionPolicyRules.ToList());
                        }
                    }
                }

                // Builds the cross product of policies and requested rules. For example, two
                // distinct policies and three requested rules give six operations, each tied to
                // one policy through SnapMirrorPolicy.
                foreach (var policy in retentionPolicyList)
                {
                    foreach (var ruleInRequest in request.RetentionPolicyRules)
                    {
                        RetentionPolicyRuleOperation ruleOperation = new RetentionPolicyRuleOperation();
                        // Each operation starts out as an add. It is switched to an update below
                        // only if the policy already has a rule with the same label.
                        ruleOperation.AddRule = true;
                        ruleOperation.PolicyRule = new RetentionPolicyRule();
                        ruleOperation.PolicyRule.SnapLabel = ruleInRequest.SnapLabel;
                        ruleOperation.PolicyRule.NumberOfSnapsToKeep = ruleInRequest.NumberOfSnapsToKeep;
                        ruleOperation.PolicyRule.WarnThreshold = ruleInRequest.WarnThreshold;
                        // PreserveSnaps is copied only when the caller supplied it, so a missing
                        // value leaves the new rule's own default in place.
                        if (ruleInRequest.PreserveSnaps != null)
                        {
                            ruleOperation.PolicyRule.PreserveSnaps = ruleInRequest.PreserveSnaps;
                        }

                        ruleOperation.PolicyRule.SnapMirrorPolicy = policy.Key;

                        // A policy with no existing rules leaves AddRule true for every requested
                        // rule.
                        if (policy.Value != null && policy.Value.Count() > 0)
                        {
                            // Labels are compared without regard to case, so a requested "Daily"
                            // matches an existing "daily" and becomes an update rather than a
                            // second rule.
                            var ruleInPolicy = policy.Value.Where(policyRule => string.Compare(policyRule.SnapLabel, ruleInRequest.SnapLabel, true) == 0);
                            if (ruleInPolicy != null && ruleInPolicy.Count() > 0)
                            {
                                NsfLogger.LogTrace(string.Format("Policy {0} rule {1} exists.", policy.Key, ruleInRequest.SnapLabel));
                                ruleOperation.AddRule = false;
                            }
                        }

                        ruleOperationList.Add(ruleOperation);
                    }
                }
            }

            finally
            {
                NsfLogger.LogEndFunction();
            }

            return ruleOperationList;
        }

        /// <summary>
        /// Get the list of retention policy rules that are attached to the policies in the relationships.
        /// </summary>
        /// <param name="request">Request parameters passed by user.</param>
        /// <returns>The list of retention policy rules.</returns>
        public static IEnumerable<RetentionPolicyRule> GetRetentionPolicyFromRelationship(SDRetentionPolicyRuleRemoveRequest request)
        {
            try
            {
                NsfLogger.LogBeginFunction();
                // Uses the same get call and the same failure test as
                // GetRetentionPolicyRuleOperationType, and returns null on failure.
                SDRetentionPolicyRuleGetRequest getRequest = new SDRetentionPolicyRuleGetRequest(request.SnapMirrorRelationships);
                SDRetentionPolicyRuleGetResponse getResponse = SnapMirrorPolicyManager.SDRetentionPolicyRuleGet(getRequest);
                if (getResponse == null || getResponse.Message == null || getResponse.Message.SDError != 0)
                {
                    NsfLogger.LogTrace("Failed to get retention policy rules.");
                    return null;
                }

                // Flattens the rules of every relationship into one sequence. Relationships that
                // share a policy contribute its rules once each, so duplicates are possible.
                // SelectMany is deferred, so the flattening happens only when the caller
                // enumerates the result, after the end of this function has been logged.
                IEnumerable<RetentionPolicyRule> retentionPolicyList = getResponse.RelationshipRetentionPolicyRuleInfo.SelectMany(ruleInfo => ruleInfo.RetentionPolicyRules);
                return retentionPolicyList;
            }

            finally
            {
                NsfLogger.LogEndFunction();
            }
        }

        #endregion Internal Functions
    }
}
