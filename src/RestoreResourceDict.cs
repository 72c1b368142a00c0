using System.Collections.Generic;
using SnapDrive.Nsf.Interfaces;

namespace SnapDrive.Nsf.Core
{
    /// <summary>
    /// Maps each resource to be restored to the snapshot locator used to restore it.
    /// </summary>
    public class RestoreResourceDict : Dictionary<SDStorageResource /* Description of the resource that needs to be restored*/, SnapshotLocator /* Backup object corresponding to the resource, to be used for restore */ > 
    {
    }
}
