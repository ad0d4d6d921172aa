using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TinnitusGuideReport;

/// <summary>
/// View model interface Tinnitus Guide Report View
/// </summary>
internal interface ITinnitusGuideReportViewModel
{
    /// <summary>
    /// Gets the root of the view model payload.
    /// </summary>
    HierarchicalUIData ClientInformation { get; }

    /// <summary>
    /// Gets information about the instruments hearing programs.
    /// </summary>
    ObservableSideable<HierarchicalUIData> Programs { get; }

    /// <summary>
    /// Gets  programs section header.
    /// </summary>
    HierarchicalUIData MaxWearingTimeGridHeaders { get; }

    /// <summary>
    /// Gets  instrument grid items
    /// </summary>
    UICollection<HierarchicalUIData> MaxWearingTimeGridItems { get; }

    /// <summary>
    /// Gets information about the instruments tinnitus volume control.
    /// </summary>
    ObservableSideable<HierarchicalUIData> TinnitusVolumeControl { get; }

    /// <summary>
    /// Gets si tinnitus volume control binaural indication needed
    /// </summary>
    bool IsVolumeControlBinaural { get; }

    /// <summary>
    /// Gets a value indicating whether is there some instrument with disabled tinnitus
    /// </summary>
    bool IsMuteEnabled { get; }
}
