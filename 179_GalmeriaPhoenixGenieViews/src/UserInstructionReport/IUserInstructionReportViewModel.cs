using System.Collections.ObjectModel;

using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.UserInstructionReport;

/// <summary>
/// Represents the view model for the UserInstructionReport layout.
/// </summary>
internal interface IUserInstructionReportViewModel
{
    /// <summary>
    /// Gets the <see cref="HierarchicalUIData"/> instance,
    /// that represents the client instruction related information.
    /// </summary>
    HierarchicalUIData ClientInformation { get; }

    /// <summary>
    /// Gets the <see cref="HierarchicalUIData"/> instances
    /// representing information about the selected instruments.
    /// </summary>
    ObservableSideable<HierarchicalUIData> Instrument { get; }

    /// <summary>
    /// Gets the <see cref="HierarchicalUIData"/> instances,
    /// representing information about the temporary mute setting,
    /// of both attached instruments.
    /// </summary>
    ObservableSideable<HierarchicalUIData> Mute { get; }

    /// <summary>
    /// Gets a message notice informing the user about the binaural nature of the temporary mute setting.
    /// </summary>
    UIDataItem MuteBinauralNotice { get; }

    /// <summary>
    /// Gets the <see cref="HierarchicalUIData"/> instances
    /// representing information about the selected Programs,
    /// of both attached instruments.
    /// </summary>
    ObservableSideable<HierarchicalUIData> Programs { get; }

    /// <summary>
    /// Gets a message notice informing the user about the binaural nature of the
    /// program's settings.
    /// </summary>
    UIDataItem ProgramsBinauralNotice { get; }

    /// <summary>
    /// Gets a value indicating whether tinnitus is on
    /// </summary>
    bool IsTinnitusOn { get; }

    /// <summary>
    /// Gets a warning about the tinnitus programs.
    /// </summary>
    UIDataItem TinnitusProgramsWarning { get; }

    /// <summary>
    /// Gets the <see cref="HierarchicalUIData"/> instances
    /// representing information about the volume control header,
    /// of both attached instruments.
    /// </summary>
    ObservableSideable<HierarchicalUIData> VolumeControlHeader { get; }

    /// <summary>
    /// Gets the <see cref="HierarchicalUIData"/> instances
    /// representing information about the selected volume control,
    /// settings of both attached instruments.
    /// </summary>
    ObservableSideable<HierarchicalUIData> VolumeControl { get; }

    /// <summary>
    /// Gets a message notice informing the user about the binaural nature of the
    /// volume control settings.
    /// </summary>
    UIDataItem VolumeControlBinauralNotice { get; }

    /// <summary>
    /// Gets the <see cref="HierarchicalUIData"/> instances
    /// representing information about the tinnitus volume control,
    /// settings of both attached instruments.
    /// </summary>
    ObservableSideable<HierarchicalUIData> TinnitusVolumeControl { get; }

    /// <summary>
    /// Gets a message notice informing the user about the binaural nature of the tinitus
    /// level steering control settings.
    /// </summary>
    UIDataItem TinnitusVolumeControlBinauralNotice { get; }

    /// <summary>
    /// Gets the <see cref="HierarchicalUIData"/> instances
    /// representing information about the warnings in the application for both attached instruments.
    /// </summary>
    ObservableSideable<HierarchicalUIData> Warnings { get; }

    /// <summary>
    /// Gets the <see cref="HierarchicalUIData"/> instances
    /// representing information about the LED listening state indications.
    /// </summary>
    ObservableSideable<HierarchicalUIData> LedListeningState { get; }

    /// <summary>
    /// Gets the <see cref="HierarchicalUIData"/> instances
    /// representing information about the LED volume adjustment indications.
    /// </summary>
    ObservableSideable<HierarchicalUIData> LedVolumeAdjustments { get; }

    /// <summary>
    /// Gets the <see cref="HierarchicalUIData"/> instances
    /// representing information about the continuously repeated LED warnings.
    /// </summary>
    ObservableSideable<HierarchicalUIData> LedWarningsContinuouslyRepeated { get; }

    /// <summary>
    /// Gets the <see cref="HierarchicalUIData"/> instances
    /// representing information about the other LED indications shown once.
    /// </summary>
    ObservableSideable<HierarchicalUIData> LedOtherOneSequence { get; }

    /// <summary>
    /// Gets the items of the LED legend.
    /// </summary>
    ObservableCollection<UIDataItem> LedLegend { get; }

    /// <summary>
    /// Gets a value indicating whether the LED sub-section should be displayed
    /// </summary>
    bool ShowLedSection { get; }

    /// <summary>
    /// Gets a value indicating whether the LED listening state sub-section should be displayed
    /// </summary>
    bool ShowLedListeningStateSubSection { get; }

    /// <summary>
    /// Gets a value indicating whether the LED volume adjustments sub-section should be displayed
    /// </summary>
    bool ShowLedVolumeAdjustmentsSubSection { get; }

    /// <summary>
    /// Gets a value indicating whether the LED warnings sub-section should be displayed
    /// </summary>
    bool ShowLedWarningsSubSection { get; }
}
