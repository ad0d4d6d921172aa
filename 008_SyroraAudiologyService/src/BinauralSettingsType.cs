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
    OtherAccessories,
    Program,
    ProgramLabel,
    SSD,
    StringTrimmer,
    TinnitusAvailabilityConflict,
    TinnitusForceOff,
    TinnitusInBinauralSettings,
    TinnitusMasker,
    UnsupportedSelectiveCalling,
    UseInSituAudiogram,

    // Names the parts give the same conflicts: the settings validation reports Program, ProgramLabel, StringTrimmer and
    // Matrix, the dialogs answer and the connect flow's handlers read the others.
    Programs = Program, ProgramsAssignment = Program,
    ProgramLabels = ProgramLabel, ProgramName = ProgramLabel, ProgramsLabel = ProgramLabel,
    TrimmersBTE = StringTrimmer, Trimmer = StringTrimmer, TrimmerIncompatibility = StringTrimmer,
    MatrixTrimmers = Matrix, MatrixTrimmer = Matrix, TrimmerMatrixIncompatibility = Matrix,
}
