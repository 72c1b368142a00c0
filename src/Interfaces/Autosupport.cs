/*
 * Data contracts for sending an EMS autosupport event. The admin request names its target either
 * by StorageSystemName or by StorageResource and carries an AutosupportMessage.
 * SendEmsAutoSupportRequest is the per-storage-system form, and both responses report their
 * outcome through an SDMessage.
 */
namespace SnapDrive.Nsf.Interfaces
{
    public class SDAdminSendAutosupportRequest
    {
        /// <summary>
        /// Names the target system; the example sets either this or StorageResource, never both.
        /// </summary>
        public string StorageSystemName
        {
            get;
            set;
        }

        /// <summary>
        /// Host resource such as "Z:\"; the example's third send uses it with StorageSystemName
        /// left null.
        /// </summary>
        public SDStorageResource StorageResource
        {
            get;
            set;
        }

        public AutosupportMessage AutosupportMessage
        {
            get;
            set;
        }
    }

    public class AutosupportMessage
    {
        public string AppVersion
        {
            get;
            set;
        }

        public string EventSource
        {
            get;
            set;
        }

        public string EventDesc
        {
            get;
            set;
        }

        public int EventID
        {
            get;
            set;
        }

        public string Category
        {
            get;
            set;
        }

        public int LogLevel
        {
            get;
            set;
        }

        public bool MessageGenerated
        {
            get;
            set;
        }
    }

    public class SDAdminSendAutosupportResponse
    {
        public SDMessage Message
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Storage-side form of one event. Its fields parallel AutosupportMessage under other names
    /// (ApplicationVersion, EventDescription, EventId) and add the sending ComputerName.
    /// </summary>
    public class SendEmsAutoSupportRequest
    {
        public string StorageSystem
        {
            get;
            set;
        }

        public string ApplicationVersion
        {
            get;
            set;
        }

        public string EventSource
        {
            get;
            set;
        }

        public string EventDescription
        {
            get;
            set;
        }

        public int EventId
        {
            get;
            set;
        }

        public string Category
        {
            get;
            set;
        }

        public int LogLevel
        {
            get;
            set;
        }

        public bool AutoSupport
        {
            get;
            set;
        }

        public string ComputerName
        {
            get;
            set;
        }
    }

    public class SendEmsAutoSupportResponse
    {
        public SDMessage Result
        {
            get;
            set;
        }
    }
}
