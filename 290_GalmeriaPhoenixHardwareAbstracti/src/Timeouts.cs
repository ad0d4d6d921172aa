namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    /// <summary>
    /// Shared integer timeout values, with the stop timeout set lower than the default.
    /// </summary>
    internal static class Timeouts
    {
        public const int StopTimeout = 10000;
        public const int DefaultTimeout = 30000;
    }
}
