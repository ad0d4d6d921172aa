using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Integration.Integrators
{
    /// <summary>
    /// An integrator class for the Evrovex Diagnostic mode.
    /// </summary>
    /// <seealso cref="BaseIntegrator" />
    [Component(Lifecycle.Transient, Ownership.Internal)]
    internal class EvrovexDiagnosticIntegrator : BaseIntegrator, IEvrovexDiagnosticIntegrator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EvrovexDiagnosticIntegrator " /> class.
        /// </summary>
        /// <param name="applicationState">State of the application.</param>
        public EvrovexDiagnosticIntegrator(IApplicationState applicationState)
            : base(applicationState)
        {
        }

        /// <summary>
        /// A factory method used to create instances of this integrator class. Needed since it have no parameterless
        /// constructor and must be resolved by DI container.
        /// </summary>
        public delegate EvrovexDiagnosticIntegrator Factory();
    }
}
