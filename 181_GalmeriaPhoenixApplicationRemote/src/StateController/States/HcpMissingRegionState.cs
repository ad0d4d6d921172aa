namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// This class is a state that shows an error happened in the HCP.
    /// </summary>
    public class HcpMissingRegionState : RemoteAssistanceStateBase
    {
    }
}
