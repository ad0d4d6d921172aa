namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Class containing additional disconnect options.
    /// </summary>
    public class DisconnectOptions
    {
        /// <summary>
        /// Gets or sets disconnect options for various connection types.
        /// </summary>
        /// <remarks>
        /// When off flags are set, use SHORT OFF flag as it will give smaller power footprint
        /// compared to LONG OFF flag. Select LONG OFF in case PPD felt does not accept null-pings.
        /// </remarks>
        public DisconnectOptions(ConnectionTypes connectionTypes)
        {
            // ConnectionTypes is fixed at construction and has no setter; DisconnectFlags and
            // UpdateToken can still be changed afterwards.
            this.ConnectionTypes = connectionTypes;
        }

        /// <summary>
        /// Gets the connection types.
        /// </summary>
        public ConnectionTypes ConnectionTypes { get; }

        /// <summary>
        /// Gets or sets the extra disconnect flags.
        /// </summary>
        public DisconnectFlags DisconnectFlags { get; set; }

        /// <summary>
        /// Gets or sets the logging token to use for the connection.
        /// </summary>
        public System.Guid UpdateToken { get; set; }

        /// <summary>
        /// Builds a string consisting of property name and velue
        /// </summary>
        /// <returns>A string consisting of property name and velue</returns>
        public override string ToString()
        {
            // All three settable and fixed values are written, so the text shows the full set of
            // options.
            return $"ConnectionTypes: {this.ConnectionTypes}, DisconnectFlags: {this.DisconnectFlags}, UpdateToken: {UpdateToken}";
        }
    }
}
