// Stand-in for Prism (Prism.Ioc): only the members the project calls.
namespace Prism.Ioc
{
    /// <summary>Where Prism's services find the application's container.</summary>
    public static class ContainerLocator
    {
        private static Func<IContainerExtension> factory;
        private static IContainerExtension current;

        /// <summary>The container the factory given last creates (once).</summary>
        public static IContainerExtension Current => current ??= factory?.Invoke();

        public static void SetContainerExtension(Func<IContainerExtension> factory)
        {
            ContainerLocator.factory = factory;
            current = null;
        }
    }
}
