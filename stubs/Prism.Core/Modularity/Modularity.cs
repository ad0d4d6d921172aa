// Stand-in for Prism (Prism.Modularity): only the members the project calls.
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModuleCatalog
    {
    }

    public interface IModuleInitializer
    {
    }

    public interface IModuleManager
    {
    }

    public class ModuleInitializer : IModuleInitializer
    {
        private readonly IContainerExtension containerExtension;

        public ModuleInitializer(IContainerExtension containerExtension)
        {
            this.containerExtension = containerExtension;
        }
    }

    /// <summary>
    /// Prism's module manager has Run and LoadModule, but this one declares no members, so it never
    /// loads a module.
    /// </summary>
    public class ModuleManager : IModuleManager
    {
        private readonly IModuleInitializer moduleInitializer;
        private readonly IModuleCatalog moduleCatalog;

        public ModuleManager(IModuleInitializer moduleInitializer, IModuleCatalog moduleCatalog)
        {
            this.moduleInitializer = moduleInitializer;
            this.moduleCatalog = moduleCatalog;
        }
    }
}
