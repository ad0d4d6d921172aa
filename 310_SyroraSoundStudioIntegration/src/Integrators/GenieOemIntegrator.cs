/*
 * Exposes the legacy Genie interface integration under the IGenieOemIntegrator contract, adding no
 * behavior and passing every dependency straight to LegacyGenieInterfaceIntegrator.
 */
using Autofac;
using Syrora.SoundStudio.Genie.PlayerIntegration;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Registration;
using Microsoft.Win32;

namespace Syrora.SoundStudio.Integration.Integrators
{
    [Component(Lifecycle.Singleton)]
    internal class GenieOemIntegrator : LegacyGenieInterfaceIntegrator, IGenieOemIntegrator
    {
        public GenieOemIntegrator(IApplicationState applicationState, ISocketCommunicationClient genieSocketCommunicationClient, GenesisSoundStudioWrapper.Factory genesisSoundStudioWrapperFactory) 
            : base (applicationState, genieSocketCommunicationClient, genesisSoundStudioWrapperFactory)
        { }

        /// <summary>
        /// Autofac can fill this parameterless delegate, so callers obtain the integrator without
        /// supplying its constructor dependencies.
        /// </summary>
        public delegate GenieOemIntegrator Factory();
    }
}
