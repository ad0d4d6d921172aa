using System.Linq;
using System.Reflection;
using Autofac;

namespace Syrora.SoundStudio.Registration
{
    /// <summary>
    /// Registers every class of the module's assembly that carries a <see cref="ComponentAttribute"/>.
    /// </summary>
    public abstract class AutoRegisteringModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            foreach (var type in ThisAssembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition))
            {
                var component = type.GetCustomAttribute<ComponentAttribute>(false);
                if (component == null)
                {
                    continue;
                }

                var registration = builder.RegisterType(type);
                if (component.RegisteredAs.Length > 0)
                {
                    registration = registration.As(component.RegisteredAs);
                }
                else
                {
                    registration = registration.AsSelf().AsImplementedInterfaces();
                }

                if (component.Lifecycle == Lifecycle.Singleton)
                {
                    registration = registration.SingleInstance();
                }
                else
                {
                    registration = registration.InstancePerDependency();
                }

                if (component.Ownership == Ownership.External)
                {
                    registration.ExternallyOwned();
                }
            }
        }
    }
}
