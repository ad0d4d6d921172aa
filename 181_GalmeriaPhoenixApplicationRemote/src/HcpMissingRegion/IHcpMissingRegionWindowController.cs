/*
 * WCF service contract to open and close a window and to query whether it is open.
 */
using System.ServiceModel;

namespace Galmeria.Phoenix.Application.RemoteAssistance.HcpMissingRegion;

[ServiceContract]
public interface IHcpMissingRegionWindowController
{
    void Open();
    void Close();
    bool IsOpened { get; }
}
