/*
 * Runs the base module's own registration first, then adds the Affinity and player integration
 * modules to the same Autofac container builder.
 */
using Autofac;
using Syrora.SoundStudio.AffinityIntegration;
using Syrora.SoundStudio.Genie.PlayerIntegration;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Integration
{
    /// <inheritdoc />
    public sealed class IntegrationModule : AutoRegisteringModule
    {
        /// <inheritdoc />
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            // Modules added through RegisterModule load their registrations into this builder, so
            // their components resolve from the same container as this module's.
            builder.RegisterModule<AffinityIntegrationModule>();
            builder.RegisterModule<PlayerIntegrationModule>();
        }
    }
}
