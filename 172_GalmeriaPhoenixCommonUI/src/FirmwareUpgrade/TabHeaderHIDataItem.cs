namespace Galmeria.Phoenix.CommonUI.FirmwareUpgrade;

/// <summary>
/// The tab header of the hearing-instrument firmware upgrade: its label and graphic, and the connection state of each side.
/// </summary>
public class TabHeaderHIDataItem : UIDataItem
{
    public ObservableSideable<ConnectionState> State { get; } = new ObservableSideable<ConnectionState>(ConnectionState.NotConnected, ConnectionState.NotConnected);
}
