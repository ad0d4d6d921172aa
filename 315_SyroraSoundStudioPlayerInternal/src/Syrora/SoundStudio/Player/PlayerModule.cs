/*
 * Registers the player's services with Autofac and exposes the player's weight calculator as
 * ISoundWeightCalculator.
 */
using Autofac;
using Syrora.SoundStudio.Data.PlayerInterfaces;
using Syrora.SoundStudio.Player.Internal;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Player {
    public class PlayerModule : AutoRegisteringModule {
        protected override void Load(ContainerBuilder builder) {
            base.Load(builder);
            // Each resolve takes the calculator from the resolved player; ExternallyOwned keeps
            // the container from disposing it.
            builder.Register(c => c.Resolve<Internal.Player>().WeightCalculator).As<ISoundWeightCalculator>()
                .ExternallyOwned();
        }
    }
}
