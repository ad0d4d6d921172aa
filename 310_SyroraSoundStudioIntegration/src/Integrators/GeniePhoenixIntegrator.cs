using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Integration.Integrators
{
    /// <summary>
    /// An integrator class for the Genie Phoenix mode.
    /// </summary>
    /// <seealso cref="IIntegrator" />
    [Component(Lifecycle.Transient, Ownership.Internal)]
    internal class GeniePhoenixIntegrator : BaseIntegrator, IGeniePhoenixIntegrator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GeniePhoenixIntegrator" /> class.
        /// </summary>
        /// <param name="applicationState">State of the application.</param>
        public GeniePhoenixIntegrator(IApplicationState applicationState) : base(applicationState)
        {
        }

        /// <summary>
        /// A factory method used to create instances of this integrator class. Needed since it have no parameterless
        /// constructor and must be resolved by DI container.
        /// </summary>
        public delegate GeniePhoenixIntegrator Factory();
    }
}
