/*
 * Data contracts for reading and changing SnapMirror retention rules. A relationship joins a
 * source StorageLocation and a destination StorageLocation, and a status pairs a relationship with
 * its policy name. Each rule belongs to a policy through SnapMirrorPolicy and is identified within
 * that policy by SnapLabel. Get requests carry only relationships, while set and remove requests
 * also carry the rules to apply. Responses give an overall message plus one result per
 * relationship.
 */
namespace SnapDrive.Nsf.Interfaces
{
    public class StorageLocation
    {
        public string StorageSystemName
        {
            get;
            set;
        }

        public string StorageVolumeName
        {
            get;
            set;
        }
    }

    public class SnapMirrorRelationship
    {
        public StorageLocation SourceStorageLocation
        {
            get;
            set;
        }

        public StorageLocation DestinationStorageLocation
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Numeric settings are stored as strings, for example NumberOfSnapsToKeep "52" and
    /// WarnThreshold "40".
    /// </summary>
    public class RetentionPolicyRule
    {
        public string SnapMirrorPolicy
        {
            get;
            set;
        }

        public string SnapLabel
        {
            get;
            set;
        }

        public string NumberOfSnapsToKeep
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so an unset value stays distinct from an explicit false.
        /// </summary>
        public bool? PreserveSnaps
        {
            get;
            set;
        }

        public string WarnThreshold
        {
            get;
            set;
        }
    }

    public class SDRetentionPolicyRuleGetRequest
    {
        public SDRetentionPolicyRuleGetRequest(SnapMirrorRelationship[] snapMirrorRelationships)
        {
            SnapMirrorRelationships = snapMirrorRelationships;
        }

        public SnapMirrorRelationship[] SnapMirrorRelationships
        {
            get;
            set;
        }
    }

    public class SDRetentionPolicyRuleSetRequest
    {
        public SnapMirrorRelationship[] SnapMirrorRelationships
        {
            get;
            set;
        }

        public RetentionPolicyRule[] RetentionPolicyRules
        {
            get;
            set;
        }
    }

    public class SDRetentionPolicyRuleRemoveRequest
    {
        public SnapMirrorRelationship[] SnapMirrorRelationships
        {
            get;
            set;
        }

        public RetentionPolicyRule[] RetentionPolicyRules
        {
            get;
            set;
        }
    }

    public class SDRetentionPolicyRuleGetResponse
    {
        public SDMessage Message
        {
            get;
            set;
        }

        public RelationshipRetentionPolicyRuleInfo[] RelationshipRetentionPolicyRuleInfo
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Pairs a relationship with its policy name and that policy's rules, and carries its own
    /// Result separate from the response's Message.
    /// </summary>
    public class RelationshipRetentionPolicyRuleInfo
    {
        public SDMessage Result
        {
            get;
            set;
        }

        public SnapMirrorRelationship SnapMirrorRelationship
        {
            get;
            set;
        }

        public string RetentionPolicyName
        {
            get;
            set;
        }

        public RetentionPolicyRule[] RetentionPolicyRules
        {
            get;
            set;
        }
    }

    public class SnapMirrorRelationshipStatus
    {
        public SnapMirrorRelationship SnapMirrorRelationship
        {
            get;
            set;
        }

        public string SnapMirrorPolicyName
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Holds the rules of the requested policies; each rule's SnapMirrorPolicy shows which policy
    /// it belongs to.
    /// </summary>
    public class GetRetentionPolicyResponse
    {
        public SDMessage Result
        {
            get;
            set;
        }

        public RetentionPolicyRule[] PolicyRules
        {
            get;
            set;
        }
    }

    /// <summary>
    /// AddRule true means the rule is added and false means an existing rule is modified; the
    /// example prints these as add and modify.
    /// </summary>
    public class RetentionPolicyRuleOperation
    {
        public bool AddRule
        {
            get;
            set;
        }

        public RetentionPolicyRule PolicyRule
        {
            get;
            set;
        }
    }
}
