namespace Syrora.AudiologyService;

/// <summary>
/// The kinds of binaural setting that can conflict when settings are brought over from another instrument.
/// </summary>
public enum BinauralSettingsType
{
    BCExclusion,
    BinauralUseInSituConflict,
    Exclusion,
    FittingGain,
    HasSsd,
    InSitu,
    InSituAudiogramActivation,
    IsBCAudiogramExcluded,
    Matrix,
    MatrixTrimmer,
    MatrixTrimmers,
    OtherAccessories,
    Program,
    ProgramLabel,
    ProgramLabels,
    ProgramName,
    Programs,
    ProgramsAssignment,
    ProgramsLabel,
    SSD,
    StringTrimmer,
    TinnitusAvailabilityConflict,
    TinnitusForceOff,
    TinnitusInBinauralSettings,
    TinnitusMasker,
    Trimmer,
    TrimmerIncompatibility,
    TrimmerMatrixIncompatibility,
    TrimmersBTE,
    UnsupportedSelectiveCalling,
    UseInSituAudiogram,
}
