namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System.ServiceModel;
    using System.Threading.Tasks;
    using Galmeria.Phoenix.BusinessLogic.DemoFlex;

    /// <summary>
    /// The DemoFlex interface
    /// </summary>
    [ServiceContract]
    public interface IDemoFlexService
    {
        /// <summary>
        /// Sets the trial period for the specific instrument.
        /// </summary>
        /// <param name="mediumConnectionSession">The medium connection session.</param>
        /// <param name="side">Hearing instrument side.</param>
        /// <param name="period">Selected tiral period.</param>
        /// <returns>Information about the setted trial period</returns>
        [OperationContract]
        Task<TrialPeriodData> SetTrialPeriodAsync(MediumConnectionSession mediumConnectionSession, Galmeria.Phoenix.StrictSide side, TrialPeriod period);

        /// <summary>
        /// Gets the trial period for the specific instrument.
        /// </summary>
        /// <param name="mediumConnectionSession">The medium connection session.</param>
        /// <param name="side">Hearing instrument side.</param>
        /// <returns>Returns the trial period in days</returns>
        [OperationContract]
        Task<int?> GetTrialPeriodAsync(MediumConnectionSession mediumConnectionSession, Galmeria.Phoenix.StrictSide side);

        /// <summary>
        /// Increments the demo counter in the instrument
        /// </summary>
        /// <param name="mediumConnectionSession">The medium connection session.</param>
        /// <param name="side">Hearing instrument side.</param>
        /// <returns>returns true if incremented successfully</returns>
        [OperationContract]
        Task<bool> IncrementDemoCounter(MediumConnectionSession mediumConnectionSession, Galmeria.Phoenix.StrictSide side);

        /// <summary>
        /// Returns the number of times that the instrument has been in demo mode
        /// </summary>
        /// <param name="mediumConnectionSession">The medium connection session.</param>
        /// <param name="side">Hearing instrument side.</param>
        /// <returns>Number of times that the instrument has been in demo mode.</returns>
        [OperationContract]
        Task<int?> GetDemoCounter(MediumConnectionSession mediumConnectionSession, Galmeria.Phoenix.StrictSide side);
    }
}
