/*
 * WCF contract for the host admin service, with one autosupport operation and one disk-listing
 * operation. The channel interface also extends IClientChannel, so a proxy typed by it can be both
 * called and closed, which SdChannel requires.
 */
using System.ServiceModel;
using SnapDrive.Nsf.Interfaces;

namespace SnapDrive.Proxy
{
    [ServiceContract]
    public interface SDAdmin_v10
    {
        [OperationContract]
        SDAdminSendAutosupportResponse SDAdminSendAutosupport(SDAdminSendAutosupportRequest request);

        [OperationContract]
        GetDisksResponse SDAdminGetDisks(GetDisksRequest request);
    }

    public interface SDAdmin_v10Channel : SDAdmin_v10, IClientChannel
    {
    }
}
