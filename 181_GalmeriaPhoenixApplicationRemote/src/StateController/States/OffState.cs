namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// State in which remote assistance is turned off.
    /// </summary>
    public sealed class OffState : RemoteAssistanceStateBase
    {
        /// <inheritdoc />
        public override string ToString()
        {
            // The state holds no data, so the brackets are empty.
            return "OffState: []";
        }
    }
}
