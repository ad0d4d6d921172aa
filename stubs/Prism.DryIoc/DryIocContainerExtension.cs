// Stand-in for Prism.DryIoc: only the members the project calls.
using DryIoc;
using Prism.Ioc;

namespace Prism.DryIoc
{
    /// <summary>The application's DryIoc container as Prism's services see it.</summary>
    public class DryIocContainerExtension : IContainerExtension
    {
        /// <summary>Wraps the container and registers itself in it, so Prism's services resolve the extension.</summary>
        public DryIocContainerExtension(IContainer container)
        {
            Instance = container;
            Instance.RegisterInstance(typeof(IContainerExtension), this, IfAlreadyRegistered.Replace);
        }

        /// <summary>The wrapped container.</summary>
        public IContainer Instance { get; }
    }
}
