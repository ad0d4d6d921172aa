/*
 * Declares event types for OpenTok video session notifications, each deriving from PhoenixEvent
 * with itself as the type argument. Only the reset event carries data, two flags saying whether
 * audio and video should be reset.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.Video;

public class OpenTokSessionConnectedEvent : ApplicationCore.PhoenixEvent<OpenTokSessionConnectedEvent>
{
}

public class OpenTokSessionErrorEvent : ApplicationCore.PhoenixEvent<OpenTokSessionErrorEvent>
{
}

public class OpenTokCanToggleAudioVideoChangedEvent : ApplicationCore.PhoenixEvent<OpenTokCanToggleAudioVideoChangedEvent>
{
}

public class OpenTokAudioVideoResetEvent : ApplicationCore.PhoenixEvent<OpenTokAudioVideoResetEvent>
{
    public bool ResetAudio { get; set; }
    public bool ResetVideo { get; set; }
}

public class OpenTokPublisherAudioInputProblemDetectedEvent : ApplicationCore.PhoenixEvent<OpenTokPublisherAudioInputProblemDetectedEvent>
{
}
