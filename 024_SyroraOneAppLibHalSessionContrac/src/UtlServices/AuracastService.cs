using System.Collections.Generic;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices
{
    /// <summary>
    /// Defines the service for auracast.
    /// </summary>
    public abstract class AuracastService : UtlService
    {
        /// <value>
        /// Service name.
        /// </value>
        public override string Name => "Auracast";

        /// <value>
        /// A value indicating whether the service is required.
        /// </value>
        public override bool Required => false;
    }

    /// <summary>
    /// Contract (version 1.0) defining the auracast service.
    /// </summary>
    public sealed class AuracastServiceV1V0 : AuracastService
    {
        /// <value>
        /// Version of the auracast contract implemented by this class.
        /// </value>
        public override Version Version => new Version(1, 0);

        /// <value>
        /// Prefixed path for setting the active auracast source.
        /// </value>
        public string SetActiveSource => GetContractPath(".set_active_source");

        /// <value>
        /// Path for specifying the requested source when setting the active auracast source.
        /// </value>
        public string RequestedSource => "requested_source";

        /// <value>
        /// The prefixed path for getting the available auracast sources.
        /// </value>
        public string GetSource => GetContractPath(".get_source");

        /// <value>
        /// The prefixed path for getting the selected auracast source.
        /// </value>
        public string GetActiveSource => GetContractPath(".get_active_source");

        /// <value>
        /// Prefixed path for changing the scanning state.
        /// </value>
        public string SetScanningState => GetContractPath(".set_scanning_state");

        /// <value>
        /// Path for specifying the requested state when setting the scanning state.
        /// </value>
        public string RequestedState => "requested_state";

        /// <value>
        /// Prefixed path of the event that notifies when there are auracast sources available.
        /// </value>
        public string SourceAvailable => GetContractPath(".source_available");

        /// <value>
        /// The key to obtain the source index from the event arguments.
        /// </value>
        public string SourceIdx => "source_idx";

        /// <value>
        /// Prefixed path of the event that notifies when the sound routing engine has stopped scanning for auracast sources.
        /// </value>
        public string ScanningStopped => GetContractPath(".scanning_stopped");

        /// <value>
        /// The key to obtain the reason from the event arguments.
        /// </value>
        public string Reason => "reason";

        /// <value>
        /// Prefixed path of the event that reports an auracast error.
        /// </value>
        public string ErrorEvent => GetContractPath(".error_event");

        /// <value>
        /// The key to obtain the error code from the event arguments.
        /// </value>
        public string ErrorCode => "error_code";


        /// <value>
        /// Collection of events supported by the this class.
        /// </value>
        public override IReadOnlyList<string> Events => [SourceAvailable, ScanningStopped, ErrorEvent];
    }
}
