/*
 * Declares the conversion contract: each host resource maps to its graph of storage footprints,
 * keyed by the input resource object.
 */
using System.Collections.Generic;
using SnapDrive.Nsf.Interfaces;

namespace SnapDrive.Nsf.Core
{
    public interface IHostToStorageConverter
    {
        Dictionary<SDStorageResource, SDStorageObjectGraph> Convert(IEnumerable<SDStorageResource> hostResources, bool getFlexCloneLevel);
    }
}
