/*
 * Holds the fixed user-facing texts for parameter checks, EMS autosupport failures, SnapMirror
 * retention-policy validation and host disk lookups. The tests compare error messages against
 * these constants exactly or by prefix, so editing a text changes what those assertions expect.
 */
namespace SnapDrive.Resources
{
    public static class SDResources
    {
        /// <summary>
        /// Appended on a new line after INVALID_EMS_AUTOSUPPORT_REQUEST, as the no-target
        /// autosupport test checks.
        /// </summary>
        public const string CHECK_PARAMETERS = "Please check the parameters and try again.";
        public const string EMS_STORAGE_SYSTEM_NOT_FOUND = "Error: failed to find the storage system of the specified storage resource.";
        public const string SENDING_EMS_AUTOSUPPORT_FAILED = "Error sending the EMS autosupport message.";
        public const string INVALID_EMS_AUTOSUPPORT_REQUEST = "Error: invalid EMS autosupport request.";
        public const string NO_SNAPMIRROR_RELATIONSHIP = "No SnapMirror relationship is specified.";
        public const string SOURCESTORAGELOCATION_NOT_SPECIFIED = "The source storage system or volume name in the SnapMirror relationship is not specified.";
        public const string DESTINATIONSTORAGELOCATION_NOT_SPECIFIED = "The destination storage system or volume name in the SnapMirror relationship is not specified.";
        public const string NO_SNAPMIRROR_RETENTIONRULE = "No valid SnapMirror retention policy rule is specified.";
        public const string WARNTHRESHOLD_PRESERVE_ERROR = "The parameter WarnThreshold is not supported when Preserve is not specified.";
        public const string GETTING_SNAPMIRROR_POLICY_FAILED = "Failed to get the SnapMirror policy.";
        /// <summary>
        /// Ends SnapMirror policy error messages, on its own line.
        /// </summary>
        public const string CHECK_LOGS = "Check the logs for more details.";
        /// <summary>
        /// {0} takes the host volume through string.Format. For V:\ this gives "The host volume V:\
        /// is not mapped to a CIFS share."
        /// </summary>
        public const string INVALID_HOST_VOLUME = "The host volume {0} is not mapped to a CIFS share.";
        public const string ENUM_DISKS_FAILED = "Failed to enumerate the disks of the host.";
    }
}
