/*
 * Internal status codes for Auracast and sync commands, numbered contiguously from 192 to 199.
 */
namespace Syrora.MpHal.Ninjago.Logical.Command
{
    enum AuracastCommandStatus
    {
        AuracastErrorClientRequestAlreadyPending = 192,
        AuracastErrorHigherPrioStreamActive = 193,
        AuracastErrorHiInCharger = 194,
        AuracastErrorOtherClientScanning = 195,
        AuracastErrorScanningAlreadyOngoing = 196,
        AuracastErrorScanningNotOngoing = 197,
        SyncInitiatedToUtlClientAlreadySyncAttempt = 198,
        SyncReleasedToUtlClientConnectWithUsDisabled = 199
    }
}
