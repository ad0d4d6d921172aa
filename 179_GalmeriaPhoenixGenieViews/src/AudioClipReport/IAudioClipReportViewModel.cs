/*
 * Internal contract exposing the read-only data for an audio clip report: client information,
 * sub-header items, remote control actions, a tinnitus warning item, and Sideable programs, clip
 * image and ringtones.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AudioClipReport
{
    internal interface IAudioClipReportViewModel
    {
        HierarchicalUIData ClientInformation { get; }

        ObservableSideable<HierarchicalUIData> Programs { get; }

        ObservableSideable<HierarchicalUIData> AudioClipImage { get; }

        UICollection<UIDataItem> ReportSubHeaderData { get; }

        RemoteControlActionsGridData RemoteControlActions { get; }

        ObservableSideable<HierarchicalUIData> Ringtones { get; }

        UIDataItem TinnitusMutedProgramsWarning { get; }
    }
}
