/*
 * Autofac module that maps each closed Logger<T> to an NLogLogger<T>, kept as one shared instance
 * per T for the container's lifetime.
 */
namespace Syrora.SoundStudio.Logging
{
    using Autofac;

    public sealed class LoggingModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            builder.RegisterGeneric(typeof(NLogLogger<>))
                .As(typeof(Logger<>))
                .SingleInstance();
        }
    }
}
