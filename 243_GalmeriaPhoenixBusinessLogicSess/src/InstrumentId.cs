namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    using System;

    /// <summary>
    /// Outdated data structure that holds instrument identifiers. Used for backwards compatibility with PMX single sessions.
    /// </summary>
    public class InstrumentId
    {
        /// <summary>
        /// Battery size
        /// </summary>
        public string BatterySize;

        /// <summary>
        /// Fitting level
        /// </summary>
        public string FittingLevel;

        /// <summary>
        /// Hardware capabilities
        /// </summary>
        public string[] HardwareCapabilities;

        /// <summary>
        /// Product model
        /// </summary>
        public string ProductModel;

        /// <summary>
        /// Release package version
        /// </summary>
        public Version ReleasePackageVersion;

        /// <summary>
        /// Style
        /// </summary>
        public string Style;
    }
}
