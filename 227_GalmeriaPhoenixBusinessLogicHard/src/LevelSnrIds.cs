namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Mapping between counter Id and Data Logging Matrix coordinates.
    /// </summary>
    internal class LevelSnrIds : DataLoggingMatrix
    {
        /// <summary>
        /// Rows are input levels and columns are SNR classes, giving a 3 by 3 matrix.
        /// </summary>
        public LevelSnrIds()
            : base(DataLoggingCounterIds.InputLevelKeys, DataLoggingCounterIds.SignalNoiseKeys)
        {
        }
    }
}
