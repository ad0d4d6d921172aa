namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Used for accessing trimmer path keys in array form
    /// </summary>
    public enum TrimmerPathKey
    {
        /// <summary>
        /// System part 
        /// </summary>
        SystemPart = 0,

        /// <summary>
        /// Sideability 
        /// </summary>
        Side = 1,

        /// <summary>
        /// Program slot
        /// </summary>
        ProgramSlot = 2,

        /// <summary>
        /// Unit
        /// </summary>
        Unit = 3,

        /// <summary>
        /// Name 
        /// </summary>
        Name = 4,

        // The other names the callers read the parts by
        Device = Side,
        Program = ProgramSlot,
        UnitName = Unit,
        TrimmerId = Unit,
        TrimmerName = Name,
        Trimmer = Name,
        // The names 174's usage logging reads the trimmer's group (the unit, e.g. "Tinnitus") by
        Category = Unit,
        TrimmerGroup = Unit,
        // The side part of a matrix trimmer's path (174's transfer-settings usage logging parses it as the side)
        ReceiverType = Side,
        // The names 174/179's trimmer-change handlers read the parts by (their compared values show the part:
        // "AntiFeedback"/"Technical"/"VolumeControl"/"NoiseSuppression"/"AdaptationManager" are units, "LimitSource"/
        // "VolumeControlRangeHCP"/trimmer names are names, side.ToString() is the side, SystemPart.RingL the system part)
        Section = Unit,
        Feature = Unit,
        First = Unit,
        FeedbackSubSystem = Unit,
        Map = Name,
        Item = Name,
        Second = Name,
        Element = Name,
        Parameter = Name,
        Part = Name,
        Root = SystemPart,
        RingId = Side,
        StrictSide = Side,
        // 179's accessories overview reads the "AutoPhoneProgram" trimmer of the "AuxDetection" unit by this name; 179's aided manual view compares it with trimmer names
        MenuList = Name,
        TrimmerNameInPath = Name,
        // 179's graph selector compares these with "AntiFeedback" (a unit) and "LimitSource" (a name)
        DomainPart = Unit,
        PrivateDomainPart = Name,
        // 179 TinnitusViewModel reads the unit ("Tinnitus") and the trimmer name ("TinnitusOnOff") by these
        SubevaluationKind = Unit,
        SubevaluationName = Name,
        // 179 TinnitusSoundsViewModelBase compares it with "Tinnitus" (the unit)
        BinauralChannelIdOrGroup = Unit,
        // 179 TinnitusVolumeControlViewModel parses the instrument side of a trimmer path by it
        InstrumentSide = Side,
        // 179's client report reads the unit ("NoiseReduction", "Tinnitus", "FrequencyLowering", "VolumeControl", "IndicatorVisual")
        // and the side (compared with strictSide.ToString()) by these
        ParameterGroup = Unit,
        ParameterSet = Unit,
        SystemSide = Side,
        // 179 NoiseSuppressionAdvancedViewModel compares them with "NoiseSuppression" (the unit 171's
        // NoiseSuppressionTrimmerHelper writes) and with the active program slot
        NoiseSuppressionConfigurationName = Unit,
        ProgramName = ProgramSlot,
        // 179 MaxWearingTimetableViewModel converts the part it reads by this to a program slot (ToProgramSlot)
        GroupId = ProgramSlot,
        // 179 RemSettingsViewModelOld builds TrimmerPath.Create(null, null, null, namespace, name) from these ("Gain" namespace, "MPO" name)
        // and compares the XML param part with the active program; VerifitStep2ViewModel reads the "Gain" section and the gain/MPO parameter name
        TrimmerNameSpace = Unit,
        XmlParamPart = ProgramSlot,
        TrimmerSectionName = Unit,
        TrimmerParameterName = Name,
        // 179 ReportViewModelBase reads the frequency-lowering trimmer names ("Configuration", "Weight", "RetainSource") by it
        // (179 ClientReportProgramData reads the same names by TrimmerName)
        GenericPartName = Name,
        // 179 AudioClipReportViewModel builds the ringtone label key from the beep trimmer's name (AudioClipLandlineBeepOnOff, ...) by it
        Source = Name,
        // 179 SaveSettingsModule reads the noise-suppression transition trimmer's name ("BeamFormerAndNoiseReductionTransition",
        // the name part of its path filter) and its program slot (compared with ToProgramSlot(i)) by these
        ModelName = Name,
        FirstProgramSlot = ProgramSlot,
        // 179 FastDataViewReportViewModel reads the trimmer name ("BinauralBroadbandOnOff", "TransientNoiseReductionBinaural", ...) and its
        // unit ("NoiseReduction", "BinauralProcessing": 179 ClientReportProgramData reads the same pairs by TrimmerName / ParameterGroup) by these
        Function = Name,
        FunctionGroup = Unit,
        // 179 TinnitusGuideReportViewModel compares it with side.ToString() (the side part)
        TrimmerIndex = Side
    }
}
