namespace Syrora.AudiologyService;

/// <summary>
/// The kinds of binaural setting that can conflict when settings are brought over from another instrument.
/// </summary>
public enum BinauralSettingsType
{
    BCExclusion,
    Exclusion,
    FittingGain,
    InSituAudiogramActivation,
    IsBCAudiogramExcluded,
    Matrix,
    OtherAccessories,
    Program,
    ProgramLabel,
    StringTrimmer,
    TinnitusAvailabilityConflict,
    UnsupportedSelectiveCalling,
    UseInSituAudiogram,

    // Names the parts give the same conflicts: the settings validation reports Program, ProgramLabel, StringTrimmer and
    // Matrix, the dialogs answer and the connect flow's handlers read the others.
    Programs = Program, ProgramsAssignment = Program,
    ProgramLabels = ProgramLabel, ProgramName = ProgramLabel, ProgramsLabel = ProgramLabel,
    TrimmersBTE = StringTrimmer, Trimmer = StringTrimmer, TrimmerIncompatibility = StringTrimmer,
    MatrixTrimmers = Matrix, MatrixTrimmer = Matrix, TrimmerMatrixIncompatibility = Matrix,

    // The settings validation reports single-sided deafness on both sides as Exclusion and the connect flow's validation
    // tinnitus forced off on one side as TinnitusAvailabilityConflict; the pre-processor groups, the dialogs answer and the
    // connect flow's handlers read them under the others.
    SSD = Exclusion, HasSsd = Exclusion,
    TinnitusMasker = TinnitusAvailabilityConflict, TinnitusInBinauralSettings = TinnitusAvailabilityConflict,
    TinnitusForceOff = TinnitusAvailabilityConflict,

    // The transformation engine reports the in-situ audiogram conflict as UseInSituAudiogram; the pre-processor groups it
    // and the connect flow's handler reads it under the others.
    InSitu = UseInSituAudiogram, BinauralUseInSituConflict = UseInSituAudiogram,
}
