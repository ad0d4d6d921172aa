namespace Galmeria.Phoenix.CommonUI.Support.ConnectDetect
{
    /// <summary>
    /// Kinds of conflict a connection can report.
    /// </summary>
    public enum Incompatibility
    {
        Programs,
        TinnitusSettings,
        ReadOnlyTinnitusSettings,
        SSD,
        TinnitusForcedOff,
        VolumeControlRangeHCP,
        ProgramLabels,
        UseInSitu,
        // 179's incompatible-settings files: the handler of the program-label conflict (ProgramLabels) and of the programs
        // conflict (Programs, the one handler that resolves it), the dialog the module registers for the programs conflict
        ProgramNameMismatch = ProgramLabels,
        Indifferent = Programs,
        CustomizeProgram = Programs,
        // Conflicts of their own 179's IncompatibleSettingsModule registers a dialog for / opens the confirmation for
        FrequencyRangeHCP = 8,
        CeiProcessingIndicatorRange = 9,
        CurrentAudiogram = 10,
        // 179's IncompatibleSettingsConfirmationStepViewModel: the tinnitus conflict (174's pre-processor maps the masker
        // conflict to TinnitusForcedOff; the step shows the TinnitusForcedOff text for it), and a conflict of its own
        TinnitusMasker = TinnitusForcedOff,
        UnsupportedSelectiveCalling = 11
    }
}
