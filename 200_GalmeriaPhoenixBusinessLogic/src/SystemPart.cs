namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The part of the fitted system a setting belongs to.
/// </summary>
public enum SystemPart
{
    HearingInstrument,
    Binaural,
    WholeSystem,
    A,
    Accessories,
    Active,
    AlgorithmsAndIO,
    AntiFeedbackEngine,
    B,
    BasicFitting,
    BodyPart,
    Both,
    Box,
    Classic,
    Common,
    FITTING_RELATED,
    Fitting,
    FittingSoftware,
    Ft,
    Gain,
    Global,
    Gr1,
    HIPC,
    Hearing,
    Hp,
    InSitu,
    Indicator,
    Local,
    LongMemory,
    Master,
    MasterHearingInstrument,
    Monaural,
    PSEUDO,
    PartInEarL,
    Patient,
    Prefitting,
    Prescribed,
    Primary,
    Processing,
    RemoteControl,
    Processor,
    RealEar,
    Right,
    RightInstrument,
    RingL,
    Signal,
    SignalProcessing,
    TP,
    // 261's fitted OSPL90 raises the instrument's gain matrix trimmer under this name (locators write "HearingInstrument").
    Transducer = HearingInstrument,
    Undefined = TP + 2,
    Unit,
    Unknown,
    Vhi,
    // Own values (no caller pairs them with another): the CROS trimmers' contralateral part (174 CrosSourceMixingData,
    // CrosStreamBalanceData) and the firmware-control part of 179's REM-settings trimmers (RemSettings/*)
    ContraLeftOrRight,
    FirmwareControl,

    // Other names the callers use for the same values.
    Instrument = HearingInstrument,
    Hi = HearingInstrument,
    HI = HearingInstrument,
    HA = HearingInstrument,
    Ha = HearingInstrument,
    Device = HearingInstrument,
    BinauralSystem = Binaural,
    System = WholeSystem,
    PhoenixSystem = WholeSystem,
    // System-wide settings (no side), e.g. the end-user settings; the locators write "WholeSystem".
    Core = WholeSystem,
    // A program of an instrument is addressed on the instrument (locators write "HearingInstrument").
    Program = HearingInstrument,
    HearingInstrumentProgram = Program,
    Programs = Program,
    // A side's own instrument trimmer (the fine-tuning assistant takes its side trimmers by these names; locators write "HearingInstrument").
    Sides = HearingInstrument,
    None = HearingInstrument,
    // 174's notification demos address a side's instrument trimmer (Instruments); ProgramChangeInfoSupport reads the binaural
    // broadband trimmer under Hardware, which 179's fast data view reads under Program (= HearingInstrument).
    Instruments = HearingInstrument, Hardware = HearingInstrument,
    // 179 TinnitusSignalLevel writes the tinnitus OverallVolume trimmer under Sound; 280's TrimmerLocator holds it under HearingInstrument
    Sound = HearingInstrument,
    // 179 TinnitusVolumeControlRange queries the tinnitus volume-control on/off trimmers under World and keeps its range
    // trimmer under CommonFittingFormulaPrescriptionData (path parts, own values)
    World = FirmwareControl + 1, CommonFittingFormulaPrescriptionData = FirmwareControl + 2,
}
