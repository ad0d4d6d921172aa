namespace Syrora.MpHal.ChipService;

/// <summary>
/// Indicate if a disconnection is ongoing 
/// </summary>
internal class DisconnectionStatus
{
    // Can be used if the FA needs to be aware that
    // a disconnection is in progress
    public bool Disconnecting;
    // Indicate if a worker queue error occured after a disconnection
    // command is issued
    public bool ErrorOnCommunicationQueueWhileDisconnecting;
}
