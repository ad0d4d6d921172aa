using System;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.AcousticsPanel
{
    /// <summary>
    /// Tells whether warnings come from connection conflicts or from transfer settings.
    /// </summary>
    public enum WarningsSource
    {
        Conflicts,
        TransferSettings
    }

    /// <summary>
    /// Holds one side's acoustics panel state. Setup must run before any other member is used.
    /// </summary>
    public interface IAcousticsFunctionsSideData
    {
        bool HasInstrument
        { get; }

        bool HasCrosTransmitter
        { get; }

        UICollection<HierarchicalUIData> AcousticsFunctions
        { get; }

        HierarchicalUIData SmartSpeakerFittingLevel
        { get; }

        HierarchicalUIData SmartSpeakerWireLength
        { get; }

        /// <summary>
        /// Settable, so conflict data can be replaced after setup.
        /// </summary>
        HierarchicalUIData Conflicts
        { get; set; }

        string InstrumentViewName
        { get; set; }

        string GraphViewName
        { get; set; }

        string FittingRangesGraphViewName
        { get; set; }

        /// <summary>
        /// The view name properties are settable so each host can pick its own regions.
        /// </summary>
        string BatteryIndicatorViewName
        { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the panel is opened
        /// from transfer settings (gets opened here in a child process).
        /// </summary>
        /// <value>true, if the panel is opened from transfer settings; otherwise, false.</value>
        bool IsInTransferSettingsTargetControl
        { get; set; }
        /// <summary>
        /// Setup method which must be called before usage.
        /// </summary>
        /// <param name="action">The action which is executed after an acoustics option is updated</param>
        /// <param name="acousticsSetup">
        /// Set defining the acoustics which should be displayed. This is usually not the full current acoustics set.
        /// </param>
        void Setup(Action<AcousticOption> action, AcousticsSetup acousticsSetup, StrictSide side);

        /// <summary>
        /// Marks which options are prescribed, which is separate from the current selection.
        /// </summary>
        void UpdatePrescribedMarkers(AcousticOption[] prescribedAcoustics);

        /// <summary>
        /// Both flags default to false, so a bare call resets to a side with no instrument and no
        /// CROS transmitter.
        /// </summary>
        void Reset(bool hasInstrument = false, bool hasCrosTransmitter = false);
    }
}
