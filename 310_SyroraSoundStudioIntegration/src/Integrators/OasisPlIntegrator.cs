using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Integration.Integrators
{
    /// <summary>
    /// An integrator class for the Oasis Pl mode.
    /// </summary>
    /// <seealso cref="BaseIntegrator" />
    [Component(Lifecycle.Transient, Ownership.Internal)]
    internal class OasisPlIntegrator : BaseIntegrator, IOasisPlIntegrator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OasisPlIntegrator "/> class.
        /// </summary>
        /// <param name="applicationState">State of the application.</param>
        public OasisPlIntegrator(IApplicationState applicationState) : base(applicationState)
        {
        }

        /// <summary>
        /// A factory method used to create instances of this integrator class. Needed since it have no parameterless
        /// constructor and must be resolved by DI container.
        /// </summary>
        public delegate OasisPlIntegrator Factory();
    }
}
