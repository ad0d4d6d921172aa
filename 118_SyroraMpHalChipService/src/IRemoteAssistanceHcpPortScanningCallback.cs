using Syrora.MpHal.ChipService.RemoteAssistance;

namespace Syrora.MpHal.ChipService;

/// <summary>
///     Callback used in scanning by IRemoteAccess service
///     If the port scanning allows for the possibility that the instrument is already connected then this must be called
///     directly from AttachChipView
/// </summary>
public interface IRemoteAssistanceHcpPortScanningCallback : IPortScanningCallback
{
    /// <summary>
    /// Indicates whether this instance has attached another callback for passthrough
    /// </summary>
    bool IsAttached { get; }

    /// <summary>
    ///     Packet received in the scanning phase
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="eventArgs"></param>
    /// <returns></returns>
    Task ReceivePackageAsync(object? sender, ReceivePackageAsyncEventArgs eventArgs);

    /// <summary>
    ///     Attaches a pass through callback
    ///     <remarks>During scanning and the IRA, HCP can only have one single attached callback</remarks>
    /// </summary>
    /// <param name="portScanningCallback"></param>
    /// <returns></returns>
    bool Attach(IPortScanningCallback portScanningCallback);

    /// <summary>
    ///     Detaches the RAAL
    /// </summary>
    void Detach();
}
