using Syrora.SoundStudio.Genie.PlayerIntegration;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Integration.Integrators
{
    /// <summary>
    /// An integrator class for the Genie Genesis mode.
    /// </summary>
    /// <seealso cref="IIntegrator" />
    [Component(Lifecycle.Transient, Ownership.Internal)]
    internal class GenieGenesisIntegrator : LegacyGenieInterfaceIntegrator, IGenieGenesisIntegrator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GenieGenesisIntegrator" /> class.
        /// </summary>
        /// <param name="applicationState">State of the application.</param>
        /// <param name="genieSocketCommunicationClient">The genie socket communication client.</param>
        /// <param name="genesisSoundStudioWrapperFactory">The genesis sound studio wrapper factory.</param>
        public GenieGenesisIntegrator(IApplicationState applicationState, ISocketCommunicationClient genieSocketCommunicationClient, GenesisSoundStudioWrapper.Factory genesisSoundStudioWrapperFactory)
            : base(applicationState, genieSocketCommunicationClient, genesisSoundStudioWrapperFactory)
        {
        }

        /// <summary>
        /// A factory method used to create instances of this integrator class. Needed since it have no parameterless
        /// constructor and must be resolved by DI container.
        /// </summary>
        public delegate GenieGenesisIntegrator Factory();
    }
}
