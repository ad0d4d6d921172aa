/*
 * Streaming device kinds with explicit numbers from 0 to 27, so each value keeps its number if the
 * list is reordered or extended.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices;

public enum StreamingDeviceType
{
    /// <summary>
    /// None (0) is also the default value of an unset field of this type.
    /// </summary>
    None = 0,
    HearingInstrument = 1,
    RemoteControl = 2,
    Tv = 3,
    NewtMicControl = 4,
    AudioClip = 5,
    FittingDongle = 6,
    IDevice = 7,
    NewtMicStreaming = 8,
    Asha = 9,
    Eble = 10,
    EbleDongle = 11,
    EbleDongleEpos = 12,
    EbleDongleNightOut = 13,
    A2DP = 14,
    AAPBLE = 15,
    AGFP = 16,
    AGFPAndAAPPreferAAP = 17,
    AGFPAndAAPPreferEFP = 18,
    AGFPAndMFiPreferEFP = 19,
    AGFPAndMFiPreferMFI = 20,
    ASAiAP = 21,
    DFUBLE = 22,
    HashBasedBondingEncrypted = 23,
    HashBasedBondingUnencrypted = 24,
    IAP = 25,
    MFi = 26,
    PsKey = 27
}
