/*
 * Adds to the general execution context reads of the update id, legacy device id, RSSI and
 * detect-info service version, plus side-recognition beeps, image checksum verification and detect
 * commands.
 */
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService;

internal interface IExecutionContextUninitialized : IExecutionContextGeneral
{
    Task<Guid> ReadUpdateIdAsync();
    Task<Dictionary<string, string>> ReadLegacyInstrumentDeviceIdAsync();
    Task PlaySideRecognitionBeepsAsync(InstrumentDetails selectedInstrument, int volume);
    Task<int> GetRssiAsync(string sessionId, string port);
    Task<Version> GetDetectInfoServiceVersion();
    Task VerifyImageChecksumAsync(uint expectedChecksum, uint imageSize);
    Task<DetectChipCommand> ExecuteDetectHICommandAsync(DetectChipCommand command);
}
