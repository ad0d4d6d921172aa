namespace Syrora.SoundStudio.Contracts
{
    /// <summary>
    /// The anonymous facts about the user and the machine that telemetry reports.
    /// </summary>
    public interface IUserTrackingInfo
    {
        string UserId { get; }

        string Region { get; }

        string System { get; }

        string Processor { get; }

        string Memory { get; }

        int Screens { get; }
    }
}
