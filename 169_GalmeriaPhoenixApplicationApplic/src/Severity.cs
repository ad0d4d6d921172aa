namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// MedicalRisk must be used for issues with medical risk; the numeric values stay stable.
    /// </summary>
    public enum Severity
    {
        /// <summary>
        /// Informative banner or dialog.
        /// </summary>
        Info = 0,
        /// <summary>
        /// Banner or dialog requiring attention for no medical risk.
        /// </summary>
        Attention = 1,
        /// <summary>
        /// Banner or dialog for issues with medical risk when interacting with the product.
        /// </summary>
        MedicalRisk = 2,
        /// <summary>
        /// Banner or dialog for informing about finished task.
        /// </summary>
        Success = 3,
        Warning = 4,
        Error = 5,
        Plausibility = 6,
        // Own values (no caller pairs them with another): the advice 179's communication-medium upgrade shows
        // while it offers or runs, and the bold error of 179's REM launcher's modal confirmation
        Advice = 7,
        ErrorBold = 8,
        // Other names the callers use for the same value.
        Information = Info,
        // 179 PediatricSettingsViewModel's confirmation, DetectButtonViewModelOld
        Informational = Info,
        // The noise level below the safe value (174 InSituNoiseLevelIndicatorTimer: Normal, 174 CommonIsaViewModel: Good, 179 NoiseLevelIndicatorTimer: OK; above it Warning/Error)
        Normal = Success, Good = Success, OK = Success,
        // The alert of 174's in-situ connection-lost notification (own value)
        Alert = 9,
        // 179 ProgramConfigurationViewModel's informative inline banner about changing a program's type
        Notice = Info,
        // 179 TechnicalMeasurementsViewModel's post-confirmation that stays until acknowledged (own value)
        Sticky = 10,
        // 179 FirmwareUpgradeHostViewModel's "cannot close now" warning in red: the error severity
        Red = Error,
        // 179 InstrumentSelectionViewModel's upload confirmation before a disconnect and its notice that a smart speaker module
        // will be disconnected on a fitting level change (own value)
        Confirmation = 11,
        // Own values: 179 EvtenoInfoViewModel's shutdown dialog (High), 179 HattoriIntegration's firmware-upgrade hosts' close
        // confirmation without a severity (None)
        High = 12,
        None = 13,
    }
}
