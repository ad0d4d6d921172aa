using System;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Integration.Integrators
{
    /// <summary>
    /// An integrator class for the Dummy mode.
    /// </summary>
    /// <seealso cref="BaseIntegrator" />
    [Component(Lifecycle.Transient, Ownership.Internal)]
    internal class DummyIntegrator : BaseIntegrator, IDummyIntegrator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DummyIntegrator"/> class.
        /// </summary>
        /// <param name="applicationState">State of the application.</param>
        public DummyIntegrator(IApplicationState applicationState) : base(applicationState)
        {
        }

        /// <inheritdoc />
        protected override Uri GetBrandThemeUri()
        {
            // We won't change the original theme.
            return null;
        }

        /// <summary>
        /// A factory method used to create instances of this integrator class. Needed since it have no parameterless
        /// constructor and must be resolved by DI container.
        /// </summary>
        public delegate DummyIntegrator Factory();
    }
}
