/*
 * Builds the pending broadcast intents that widget controls send to WidgetListener, one per
 * action, each identified by its action string.
 */
#nullable enable
#pragma warning disable CA1416 // Validate platform compatibility

using Android.App;
using Android.Content;
using Application = Android.App.Application;

namespace Syrora.OneApp.Platforms.Android.Widget;

public static class WidgetIntentFactory
{
    public static PendingIntent GetMuteIntent()
    {
        var muteIntent = new Intent(Application.Context, typeof(WidgetListener));
        muteIntent.SetAction("Mute");
        
        // Android 12 and later require the mutability flag to be set. UpdateCurrent keeps an
        // existing matching pending intent and updates its extras.
        var flags = (int)PendingIntentFlags.Immutable | (int)PendingIntentFlags.UpdateCurrent;
        // Each method uses its own request code, 1 to 4. Without FLAG_NO_CREATE, GetBroadcast
        // returns an instance, which the null-forgiving operator relies on.
        return PendingIntent.GetBroadcast(Application.Context, 1, muteIntent, (PendingIntentFlags)flags)!;
    }
    
    public static PendingIntent GetVolumeUpIntent()
    {
        var volumeUpIntent = new Intent(Application.Context, typeof(WidgetListener));
        volumeUpIntent.SetAction("VolumeUp");
        
        var flags = (int)PendingIntentFlags.Immutable | (int)PendingIntentFlags.UpdateCurrent;
        return PendingIntent.GetBroadcast(Application.Context, 2, volumeUpIntent, (PendingIntentFlags)flags)!;
    }
    
    public static PendingIntent GetVolumeDownIntent()
    {
        var volumeDownIntent = new Intent(Application.Context, typeof(WidgetListener));
        volumeDownIntent.SetAction("VolumeDown");
        
        var flags = (int)PendingIntentFlags.Immutable | (int)PendingIntentFlags.UpdateCurrent;
        return PendingIntent.GetBroadcast(Application.Context, 3, volumeDownIntent, (PendingIntentFlags)flags)!;
    }
    
    public static PendingIntent GetProgramChangeIntent(int programId)
    {
        var programChangeIntent = new Intent(Application.Context, typeof(WidgetListener));
        // Every program change shares request code 4, but the action carries the id: id 3 gives
        // "ProgramChage3". Pending-intent identity compares actions, so each program id gets its
        // own broadcast.
        programChangeIntent.SetAction("ProgramChage" + programId);
        
        var flags = (int)PendingIntentFlags.Immutable | (int)PendingIntentFlags.UpdateCurrent;
        return PendingIntent.GetBroadcast(Application.Context, 4, programChangeIntent, (PendingIntentFlags)flags)!;
    }
}
