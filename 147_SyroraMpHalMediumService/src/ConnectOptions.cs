namespace Syrora.MpHal.MediumService
{
    /// <summary>
    /// Class for additional connection parameters
    /// </summary>
    public class ConnectOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether to skip retry for successful connection
        /// </summary>
        public bool SkipRetry { get; set; }
    }
}
