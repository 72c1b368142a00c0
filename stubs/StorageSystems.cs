// Stand-in for the storage systems (cluster-mode vservers and Classic filers) behind StorageServiceProviderFactory:
// it answers from the tables its caller fills, and keeps the EMS messages it is sent.
using System;
using System.Collections.Generic;
using System.Linq;
using SnapDrive.Nsf.Core.Storage;
using SnapDrive.Nsf.Interfaces;

namespace SnapDrive.Stubs
{
    public class StorageSystems : IEmsAsupManagementServiceProvider, IStorageSystemManagementServiceProvider, ICifsShareManagementServiceProvider, ISnapMirrorManagementServiceProvider, IRetentionPolicyManagementServiceProvider
    {
        // Every name and alias of a storage system -> its id.
        public Dictionary<string, SDStorageSystemId> Systems
        {
            get;
        } = new Dictionary<string, SDStorageSystemId>(StringComparer.OrdinalIgnoreCase);

        // \\server\share -> the volume the share is on.
        public Dictionary<string, StorageVolume> Shares
        {
            get;
        } = new Dictionary<string, StorageVolume>(StringComparer.OrdinalIgnoreCase);

        public List<SnapMirrorRelationshipStatus> Relationships
        {
            get;
        } = new List<SnapMirrorRelationshipStatus>();

        public List<RetentionPolicyRule> Rules
        {
            get;
        } = new List<RetentionPolicyRule>();

        public List<SendEmsAutoSupportRequest> EmsMessages
        {
            get;
        } = new List<SendEmsAutoSupportRequest>();

        public void SetAsProviders()
        {
            StorageServiceProviderFactory.EmsAsupManagementServiceProvider = this;
            StorageServiceProviderFactory.StorageSystemManagementServiceProvider = this;
            StorageServiceProviderFactory.CifsShareManagementServiceProvider = this;
            StorageServiceProviderFactory.SnapMirrorManagementServiceProvider = this;
            StorageServiceProviderFactory.RetentionPolicyManagementServiceProvider = this;
        }

        /// <summary>
        /// Only records the request in EmsMessages, whereas the provider it stands in for sends the
        /// message to the storage system. A name absent from Systems gives
        /// FailedConnectControllerOperationError with that name in the text, which the X: test
        /// checks for vs9.
        /// </summary>
        public SendEmsAutoSupportResponse SendEmsAutoSupport(SendEmsAutoSupportRequest request)
        {
            SendEmsAutoSupportResponse response = new SendEmsAutoSupportResponse();
            response.Result = new SDMessage();
            if (Systems.ContainsKey(request.StorageSystem))
            {
                EmsMessages.Add(request);
            }
            else
            {
                response.Result.SDError = (int)SDErrorCode.FailedConnectControllerOperationError;
                response.Result.Message = string.Format("Storage system {0} is not known.", request.StorageSystem);
            }

            return response;
        }

        public SDStorageSystemId GetStorageSystemId(string storageSystemName)
        {
            SDStorageSystemId storageSystemId;
            return Systems.TryGetValue(storageSystemName, out storageSystemId) ? storageSystemId : null;
        }

        public StorageVolume GetCifsShareStorageVolume(string sharePath)
        {
            StorageVolume volume;
            return Shares.TryGetValue(sharePath, out volume) ? volume : null;
        }

        public IEnumerable<SnapMirrorRelationshipStatus> GetSnapMirrorRelationshipStatus(IEnumerable<SnapMirrorRelationship> relationships)
        {
            return relationships.Select(relationship => new SnapMirrorRelationshipStatus
            {
                SnapMirrorRelationship = relationship,
                SnapMirrorPolicyName = Relationships.First(status => Same(status.SnapMirrorRelationship.SourceStorageLocation, relationship.SourceStorageLocation) && Same(status.SnapMirrorRelationship.DestinationStorageLocation, relationship.DestinationStorageLocation)).SnapMirrorPolicyName
            }).ToList();
        }

        public GetRetentionPolicyResponse GetRetentionPolicy(IEnumerable<string> policyNames)
        {
            GetRetentionPolicyResponse response = new GetRetentionPolicyResponse();
            response.Result = new SDMessage();
            response.PolicyRules = Rules.Where(rule => policyNames.Contains(rule.SnapMirrorPolicy, StringComparer.OrdinalIgnoreCase)).ToArray();
            return response;
        }

        private static bool Same(StorageLocation location, StorageLocation other)
        {
            return string.Equals(location.StorageSystemName, other.StorageSystemName, StringComparison.OrdinalIgnoreCase) && string.Equals(location.StorageVolumeName, other.StorageVolumeName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
