namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Mapping between counter Id and Data Logging Matrix coordinates.
    /// </summary>
    internal class ProgramLevelIds : DataLoggingMatrix
    {
        /// <summary>
        /// Rows are programs and columns are input levels, giving a 4 by 3 matrix.
        /// </summary>
        public ProgramLevelIds()
            : base(DataLoggingCounterIds.ProgramKeys, DataLoggingCounterIds.InputLevelKeys)
        {
        }
    }
}
