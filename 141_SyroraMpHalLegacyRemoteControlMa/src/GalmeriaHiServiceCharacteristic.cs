/*
 * Holds the identifiers of one device service's characteristics as string constants and groups
 * them into two read-only lists. Nothing here compares or parses the strings, so code that uses
 * them sees each literal exactly as written, casing included.
 */
namespace Syrora.MpHal.LegacyRemoteControlManager;

internal static class GalmeriaHiServiceCharacteristic
{
    /// <summary>
    /// The literals keep their exact characters, and a few of them mix upper and lower case
    /// letters.
    /// </summary>
    public const string CompatibilityVersion            = "E24fAC83-B5A8-4B9B-8FDA-803FFFB0C21C";
    public const string Ear                             = "D28617FE-0AD5-40C5-A04A-BC89051FF755";
    public const string HIID                            = "5F35C43D-E0F4-4DA9-87E6-9719982CD25E";
    public const string PartnerHIID                     = "353ECC73-4D2C-421B-AC1C-8DCB35CD4477";
    public const string BasicControlCommand             = "6D5758A1-D4AF-4B32-B95E-1E6992454F4F";
    public const string AvailablePrograms               = "DCBE7A3E-A742-4527-AEB5-CD8DEE63167F";
    public const string SelectedProgramID               = "68BFA64E-3209-4172-B117-F7EAFCE17414";
    public const string ProgramInfo                     = "BBA1C7F1-B445-4657-90C3-8DBD97361A0C";
    public const string ProgramInfoVersion              = "42E940EF-98C8-4CCD-A557-30425295AF89";
    public const string ActiveProgramID                 = "535442F7-0FF7-4FEC-9780-742F3EB00EDA";
    public const string MainVolume                      = "1454E9D6-F658-4190-8589-22AA9E3021EB";
    public const string ObleVolume                      = "50632720-4C0F-4BC4-960A-2404BDFDFBCA";
    public const string VolumeRanges                    = "58BBCCC5-5A57-4E00-98D5-18C6A0408DFD";
    public const string StreamingState                  = "D01AB591-D282-4EF5-B83B-538E0BF32D85";
    public const string TimeSinceBoot                   = "BC6829C4-B750-48E6-B6F4-48EC866A1EFB";
    public const string TinnitusVolume                  = "E5892EBE-97D0-4F97-8F8E-CB85D16A4CC1";
    public const string AudibleAlert                    = "51939bb6-A635-4B1E-903B-76CD9DFF3FAC";
    public const string FlightModeEnable                = "268C4933-D2ED-4B09-B1DA-CF5FD8E3A8A3";
    public const string EqualizerSettings               = "60415E72-C345-417A-BB2B-BBBA95B2C9A3";
    public const string MakeAudible                     = "9215A295-B813-483F-9F85-B700D0B7BC75";
    public const string StreamInfoInput                 = "786FF607-774D-49D6-80A5-A17E08823D91";
    public const string MyHearingDay                    = "6E557876-CCC4-40E0-8C2D-651542C5AD3D";
    public const string BatteryInfo                     = "D5D0AFFB-35B8-4FDC-A50B-F777C90293B8";

    /// <summary>
    /// Lists all 23 constants once each, in declaration order except that FlightModeEnable comes
    /// before AudibleAlert. The list is built once when the class is first used and is exposed
    /// read-only.
    /// </summary>
    public static IReadOnlyList<string> AllValues { get; } =
    [
        CompatibilityVersion,
        Ear,
        HIID,
        PartnerHIID,
        BasicControlCommand,
        AvailablePrograms,
        SelectedProgramID,
        ProgramInfo,
        ProgramInfoVersion,
        ActiveProgramID,
        MainVolume,
        ObleVolume,
        VolumeRanges,
        StreamingState,
        TimeSinceBoot,
        TinnitusVolume,
        FlightModeEnable,
        AudibleAlert,
        EqualizerSettings,
        MakeAudible,
        StreamInfoInput,
        MyHearingDay,
        BatteryInfo
    ];

    /// <summary>
    /// The 12 characteristics from AllValues that are grouped as notifiable; others such as
    /// CompatibilityVersion, Ear, TimeSinceBoot and StreamInfoInput are left out. The two lists are
    /// edited separately, so adding a constant to one does not add it to the other.
    /// </summary>
    public static IReadOnlyList<string> AllNotifiableCharacteristics { get; } =
    [
        SelectedProgramID,
        ProgramInfoVersion,
        ActiveProgramID,
        MainVolume,
        ObleVolume,
        VolumeRanges,
        StreamingState,
        TinnitusVolume,
        EqualizerSettings,
        MakeAudible,
        MyHearingDay,
        BatteryInfo,
    ];
}
