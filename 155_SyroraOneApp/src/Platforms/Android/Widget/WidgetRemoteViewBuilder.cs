/*
 * Builds the two RemoteViews for the notification's connected presentation from a WidgetState.
 * BuildRemoteViews inflates the collapsed and expanded layouts, then a fixed series of setters
 * fill in texts, visibilities, the volume ring and click intents. Most setters write to both
 * layouts, while the program selection, the progress ring and the disconnection subtitle are set
 * only in the expanded one. Click handlers are pending intents from WidgetIntentFactory for volume
 * up, volume down, mute and program selection.
 */
using Android.Views;
using Android.Widget;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;
using Syrora.OneApp.Platforms.Android.Widget.AppState;
using System;
using System.Linq;

namespace Syrora.OneApp.Platforms.Android.Widget;

public sealed class WidgetRemoteViewBuilder : IWidgetRemoteViewBuilder
{
    private readonly ILocalizer _localizer;
    /// <summary>
    /// Package name needed by every RemoteViews constructor, read once from the application
    /// context.
    /// </summary>
    private readonly string _packageName;

    public WidgetRemoteViewBuilder(ILocalizer localizer)
    {
        _localizer = localizer;
        _packageName = global::Android.App.Application.Context.PackageName!;
    }

    public WidgetViews BuildRemoteViews(WidgetState widgetState)
    {
        // Fresh RemoteViews on each call, so nothing set during a previous build carries over.
        var collapsedLayout = new RemoteViews(_packageName, Resource.Layout.widget_layout);
        var expandedLayout = new RemoteViews(_packageName, Resource.Layout.widget_layout_expanded);
        var widgetViews = new WidgetViews(collapsedLayout, expandedLayout);

        SetProgramName(widgetState, widgetViews);
        SetProgram(widgetState, widgetViews);
        SetCurrentVolumeState(widgetState, widgetViews);
        SetVolumeActions(widgetViews);
        SetMute(widgetState, widgetViews);
        SetSubTitle(widgetState, widgetViews);

        return widgetViews;
    }

    private void SetSubTitle(WidgetState widgetState, WidgetViews widgetViews)
    {
        // Left disconnected is reported before right; when neither side is disconnected, the label
        // is cleared and hidden.
        if (widgetState.LeftConnectionState is WatchConnectionState.Disconnected)
        {
            widgetViews.ExpandedLayout.SetViewVisibility(Resource.Id.expandedWidgetItemBatteryLevelLoadingLabel,
                ViewStates.Visible);
            widgetViews.ExpandedLayout.SetTextViewText(Resource.Id.expandedWidgetItemBatteryLevelLoadingLabel,
                _localizer.GetString("AndroidForegroundService_Notification_Left_Disconnected"));
        }
        else if (widgetState.RightConnectionState is WatchConnectionState.Disconnected)
        {
            widgetViews.ExpandedLayout.SetViewVisibility(Resource.Id.expandedWidgetItemBatteryLevelLoadingLabel,
                ViewStates.Visible);
            widgetViews.ExpandedLayout.SetTextViewText(Resource.Id.expandedWidgetItemBatteryLevelLoadingLabel,
                _localizer.GetString("AndroidForegroundService_Notification_Right_Disconnected"));
        }
        else
        {
            widgetViews.ExpandedLayout.SetTextViewText(Resource.Id.expandedWidgetItemBatteryLevelLoadingLabel, "");
            widgetViews.ExpandedLayout.SetViewVisibility(Resource.Id.expandedWidgetItemBatteryLevelLoadingLabel,
                ViewStates.Gone);
        }
    }

    private static void SetProgramName(WidgetState widgetState, WidgetViews widgetViews)
    {
        // Without a name, the labels keep whatever text the layout resource defines.
        if (widgetState.SelectedProgram?.Name != null)
        {
            widgetViews.CollapsedLayout.SetTextViewText(Resource.Id.WidgetItemProgramLabelCurrent,
                widgetState.SelectedProgram.Name);
            widgetViews.ExpandedLayout.SetTextViewText(Resource.Id.WidgetItemProgramLabelCurrent,
                widgetState.SelectedProgram.Name);
        }
    }

    private static void SetCurrentVolumeState(WidgetState widgetState, WidgetViews widgetViews)
    {
        // Nothing is drawn unless volume, minimum and maximum are all known.
        int? volume = widgetState.GetBiggerUnmutedVolumeValue();
        int? maxVolume = widgetState.GetMaxVolume();
        int? minVolume = widgetState.GetMinVolume();

        if (!minVolume.HasValue || !maxVolume.HasValue || !volume.HasValue)
        {
            return;
        }

        // Shifts the range to start at 1: with minimum -5, maximum 10 and volume 3, progress is 9
        // of 16, while the label still shows the raw 3.
        int volumeConverted = Math.Abs(volume.Value - minVolume.Value) + 1;
        int maxVolumeConverted = Math.Abs(maxVolume.Value - minVolume.Value) + 1;
        // All connected sides muted sets progress to 0; SetVolumeControlVisibilityOptions also
        // hides the ring in that case.
        if (widgetState.AreAllConnectedMuted())
        {
            volumeConverted = 0;
        }

        widgetViews.ExpandedLayout.SetProgressBar(Resource.Id.widgetItemVolumeLevelRoundProgress, maxVolumeConverted,
            volumeConverted, false);

        SetVolumeLabelText(volume, widgetViews);
    }

    private static void SetVolumeLabelText(int? volume, WidgetViews widgetViews)
    {
        if (!volume.HasValue)
        {
            return;
        }

        widgetViews.CollapsedLayout.SetTextViewText(Resource.Id.widgetItemVolumeLevelLabel, volume.ToString());
        widgetViews.ExpandedLayout.SetTextViewText(Resource.Id.widgetItemVolumeLevelLabel, volume.ToString());
    }

    private static void SetProgram(WidgetState widgetState, WidgetViews widgetViews)
    {
        // Null programs leave the selection row as the layout defines it.
        var programs = widgetState.AvailablePrograms;
        if (programs == null)
        {
            return;
        }

        var availablePrograms = programs.ToList();
        // A single program needs no choice, so the row is hidden; an empty list leaves the row as
        // the layout defines it, since the loop below does nothing.
        if (availablePrograms.Count == 1)
        {
            widgetViews.ExpandedLayout.SetViewVisibility(Resource.Id.widgetProgramSelection, ViewStates.Gone);
            return;
        }

        // Slot index; slots exist for indexes 0 to 5, as mapped by GetProgramButtonId.
        int id = 0;
        foreach (var program in availablePrograms)
        {
            var isSelected = program.Equals(widgetState.SelectedProgram);
            // Shows the checked or empty radio view for this slot, depending on whether it is the
            // selected program.
            widgetViews.ExpandedLayout.SetViewVisibility(GetProgramButtonId(id, isSelected), ViewStates.Visible);
            var selectProgramIntent = WidgetIntentFactory.GetProgramChangeIntent(program.Id);
            // The click intent carrying this program's id is always attached to the slot's empty
            // view.
            widgetViews.ExpandedLayout.SetOnClickPendingIntent(GetProgramButtonId(id, false), selectProgramIntent);
            id++;
        }
    }

    private static void SetVolumeActions(WidgetViews widgetViews)
    {
        var volumeUpIntent = WidgetIntentFactory.GetVolumeUpIntent();
        widgetViews.CollapsedLayout.SetOnClickPendingIntent(Resource.Id.widgetItemVolumeUpButton, volumeUpIntent);
        widgetViews.ExpandedLayout.SetOnClickPendingIntent(Resource.Id.widgetItemVolumeUpButton, volumeUpIntent);

        var volumeDownIntent = WidgetIntentFactory.GetVolumeDownIntent();
        widgetViews.CollapsedLayout.SetOnClickPendingIntent(Resource.Id.widgetItemVolumeDownButton, volumeDownIntent);
        widgetViews.ExpandedLayout.SetOnClickPendingIntent(Resource.Id.widgetItemVolumeDownButton, volumeDownIntent);
    }

    private static void SetMute(WidgetState widgetState, WidgetViews widgetViews)
    {
        // One intent serves both the mute and unmute buttons, so the intent itself carries no
        // direction.
        var muteIntent = WidgetIntentFactory.GetMuteIntent();

        // Exactly one of mute and unmute is visible in each layout; all connected muted shows
        // unmute.
        bool isAllMuted = widgetState.AreAllConnectedMuted();
        widgetViews.CollapsedLayout.SetViewVisibility(Resource.Id.widgetItemMuteButton,
            isAllMuted ? ViewStates.Gone : ViewStates.Visible);
        widgetViews.CollapsedLayout.SetViewVisibility(Resource.Id.widgetItemUnmuteButton,
            isAllMuted ? ViewStates.Visible : ViewStates.Gone);
        widgetViews.ExpandedLayout.SetViewVisibility(Resource.Id.widgetItemMuteButton,
            isAllMuted ? ViewStates.Gone : ViewStates.Visible);
        widgetViews.ExpandedLayout.SetViewVisibility(Resource.Id.widgetItemUnmuteButton,
            isAllMuted ? ViewStates.Visible : ViewStates.Gone);

        widgetViews.CollapsedLayout.SetOnClickPendingIntent(Resource.Id.widgetItemMuteButton, muteIntent);
        widgetViews.CollapsedLayout.SetOnClickPendingIntent(Resource.Id.widgetItemUnmuteButton, muteIntent);
        widgetViews.ExpandedLayout.SetOnClickPendingIntent(Resource.Id.widgetItemMuteButton, muteIntent);
        widgetViews.ExpandedLayout.SetOnClickPendingIntent(Resource.Id.widgetItemUnmuteButton, muteIntent);

        SetVolumeControlVisibilityOptions(widgetState.AreAllConnectedMuted(), widgetViews);
    }

    /// <summary>
    /// Muted shows the muted label and hides the level label in both layouts, plus the ring in the
    /// expanded one; otherwise the reverse.
    /// </summary>
    private static void SetVolumeControlVisibilityOptions(bool isAllMuted, WidgetViews widgetViews)
    {
        widgetViews.ExpandedLayout.SetViewVisibility(Resource.Id.widgetItemVolumeMutedLabel,
            isAllMuted ? ViewStates.Visible : ViewStates.Gone);
        widgetViews.ExpandedLayout.SetViewVisibility(Resource.Id.widgetItemVolumeLevelRoundProgress,
            isAllMuted ? ViewStates.Gone : ViewStates.Visible);
        widgetViews.ExpandedLayout.SetViewVisibility(Resource.Id.widgetItemVolumeLevelLabel,
            isAllMuted ? ViewStates.Gone : ViewStates.Visible);

        widgetViews.CollapsedLayout.SetViewVisibility(Resource.Id.widgetItemVolumeMutedLabel,
            isAllMuted ? ViewStates.Visible : ViewStates.Gone);
        widgetViews.CollapsedLayout.SetViewVisibility(Resource.Id.widgetItemVolumeLevelLabel,
            isAllMuted ? ViewStates.Gone : ViewStates.Visible);
    }

    /// <summary>
    /// Maps slot index 0 to 5 to its checked or empty radio view; any other index gives 0.
    /// </summary>
    private static int GetProgramButtonId(int id, bool isSelected) =>
        id switch
        {
            0 => isSelected
                ? Resource.Id.WidgetItemProgramSelectionRadioButton1Checked
                : Resource.Id.WidgetItemProgramSelectionRadioButton1Empty,
            1 => isSelected
                ? Resource.Id.WidgetItemProgramSelectionRadioButton2Checked
                : Resource.Id.WidgetItemProgramSelectionRadioButton2Empty,
            2 => isSelected
                ? Resource.Id.WidgetItemProgramSelectionRadioButton3Checked
                : Resource.Id.WidgetItemProgramSelectionRadioButton3Empty,
            3 => isSelected
                ? Resource.Id.WidgetItemProgramSelectionRadioButton4Checked
                : Resource.Id.WidgetItemProgramSelectionRadioButton4Empty,
            4 => isSelected
                ? Resource.Id.WidgetItemProgramSelectionRadioButton5Checked
                : Resource.Id.WidgetItemProgramSelectionRadioButton5Empty,
            5 => isSelected
                ? Resource.Id.WidgetItemProgramSelectionRadioButton6Checked
                : Resource.Id.WidgetItemProgramSelectionRadioButton6Empty,
            _ => 0
        };
}
