/*
 * Carries the mode the detect-and-connect window opens in, plus an optional callback that stays
 * null when the caller passes none.
 */
namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow;

using System;

public class DetectConnectInitParams
{
    public DetectConnectInitParams(DetectConnectInitMode mode, Action entertainmentStepEnterCallback = null)
    {
        Mode = mode;
        EntertainmentStepEnterCallback = entertainmentStepEnterCallback;
    }

    public DetectConnectInitMode Mode { get; }

    public Action EntertainmentStepEnterCallback { get; }
}
