/*
 * Two possible values of an instrument check: SerialNumber (0) and UpdateId (1).
 */
namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal enum VerifyInstrumentResult
    {
        SerialNumber,
        UpdateId
    }
}
