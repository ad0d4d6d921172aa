namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    /// <summary>
    /// The four connection states; the allowed moves are set in StateMachine.
    /// </summary>
    internal enum StateType
    {
        NotConnected,
        Connected,
        Measurement,
        Error
    }
}
