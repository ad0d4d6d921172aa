using System.Collections.Generic;
using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.Composition;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Regions;
using Prism.Regions.Behaviors;
using System.Threading.Tasks;
using System.Windows;

namespace Galmeria.Phoenix.Application.Bootstrapper
{
    /// <summary>
    /// A Prism-DryIoc bootstrapper.
    /// </summary>
    public abstract class DryIocBootstrapper
    {
        /// <summary>
        /// Gets the container.
        /// </summary>
        public IContainer Container { get; set; }

        /// <summary>
        /// Gets the logging.
        /// </summary>
        protected ILogging Logging { get; private set; }

        /// <summary>
        /// Configures the service locator.
        /// </summary>
        protected void ConfigureServiceLocator()
        {
            var serviceLocator = this.Container.Resolve<IServiceLocator>();
            // The provider captures one resolved locator instance, so later calls to
            // ServiceLocator.Current all return it.
            ServiceLocator.SetLocatorProvider(() => serviceLocator);
        }

        /// <summary>
        /// Configures the region adapter mappings.
        /// Allows to map your own IRegionAdapter to your custom Region implementation. (Why should you?)
        /// Example:
        /// return Container.Resolve&lt;RegionAdapterMappings&gt;()
        /// RegisterMapping(typeof(WrapPanel), Container.Resolve&lt;WrapPanelAdapter&gt;());
        ///
        /// </summary>
        protected RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            // Most specific first: Selector derives from ItemsControl, so each control maps to its
            // closest adapter.
            var regionAdapterMappings = this.Container.Resolve<RegionAdapterMappings>();

            regionAdapterMappings.RegisterMapping(typeof(System.Windows.Controls.Primitives.Selector), this.Container.Resolve<SelectorRegionAdapter>());
            regionAdapterMappings.RegisterMapping(typeof(System.Windows.Controls.ItemsControl), this.Container.Resolve<ItemsControlRegionAdapter>());
            regionAdapterMappings.RegisterMapping(typeof(System.Windows.Controls.ContentControl), this.Container.Resolve<ContentControlRegionAdapter>());

            return regionAdapterMappings;
        }

        /// <summary>
        /// Gets or sets the shell.
        /// </summary>
        protected DependencyObject Shell { get; set; }

        /// <inheritdoc />
        public virtual void Run(
            IRegisterExports<IRegistrator> additionalExportsProvider,
            bool runWithDefaultConfiguration = false)
        {
            // Assemblies needed early are loaded before the container is built. The rest are
            // loaded in the background after startup.
            this.PreOpenAssemblies();
            this.AddStartupLog("START", "Container.build");
            
            var containerBuild = new ContainerBuilder().Build(additionalExportsProvider);
            this.Container = containerBuild.container;
            this.Logging = containerBuild.logger;
            this.AddStartupLog("END", "Container.build");

            var containerExtension = new DryIocContainerExtension(this.Container);
            // Prism's ContainerLocator must be set before the region adapters and behaviors below
            // are resolved through Prism.
            ContainerLocator.SetContainerExtension(() => containerExtension);
            // Views that auto-wire their view model (Prism's ViewModelLocator) get it from the container.
            Prism.Mvvm.ViewModelLocationProvider.SetDefaultViewModelFactory(type => this.Container.Resolve(type, IfUnresolved.Throw));

            this.ConfigureServiceLocator();            

            this.ConfigureRegionAdapterMappings();

            // AddIfMissing keeps behaviors that were registered earlier under the same key.
            var regionBehaviorFactory = this.Container.Resolve<IRegionBehaviorFactory>();
            regionBehaviorFactory.AddIfMissing<BindRegionContextToDependencyObjectBehavior>("ContextToDependencyObject");
            regionBehaviorFactory.AddIfMissing<RegionActiveAwareBehavior>("ActiveAware");
            regionBehaviorFactory.AddIfMissing<SyncRegionContextWithHostBehavior>(SyncRegionContextWithHostBehavior.BehaviorKey);
            regionBehaviorFactory.AddIfMissing<RegionManagerRegistrationBehavior>(RegionManagerRegistrationBehavior.BehaviorKey);
            regionBehaviorFactory.AddIfMissing<RegionMemberLifetimeBehavior>("RegionMemberLifetimeBehavior");
            regionBehaviorFactory.AddIfMissing<ClearChildViewsRegionBehavior>("ClearChildViews");
            regionBehaviorFactory.AddIfMissing<AutoPopulateRegionBehavior>("AutoPopulate");

            // Regions are attached and updated only when a shell exists. Modules are initialized
            // regardless, after the shell.
            this.Shell = this.CreateShell();
            if (this.Shell != null)
            {
                RegionManager.SetRegionManager(this.Shell, this.Container.Resolve<IRegionManager>());
                RegionManager.UpdateRegions();
                this.InitializeShell();
            }

            var modules = this.Container.Resolve<IEnumerable<IPhoenixModule>>();
            foreach (var module in modules)
            {
                module.Initialize();
            }

            this.PerformPostStartUpActions();
        }

        private void PreOpenAssemblies()
        {
            this.AddStartupLog("START", "Pre-Open First Needed Assemblies");
            Galmeria.Phoenix.Application.Bootstrapper.Composition.PreOpener.PreOpenAssembliesNeededInInitialLoad();
            this.AddStartupLog("END", "Pre-Open First Needed Assemblies");
        }

        private void PreOpenOtherAssemblies()
        {
            this.AddStartupLog("START", "Pre-Open All Other Assemblies");
            Galmeria.Phoenix.Application.Bootstrapper.Composition.PreOpener.PreOpenAllAssemblies();
            this.AddStartupLog("END", "Pre-Open All Other Assemblies");
        }

        /// <summary>
        /// Allows derived classes to perform additional actions after the application has been booted, e.g. starting a pre-fomatter task.
        /// </summary>
        protected virtual void PerformPostStartUpActions()
        {
            // Fire-and-forget: exceptions from the background pre-open are not observed here.
            Task.Run(this.PreOpenOtherAssemblies);
        }

        /// <summary>
        /// Adds the start up logging for the application code.
        /// </summary>
        /// <param name="prefix">The prefix.</param>
        /// <param name="message">The message.</param>
        protected virtual void AddStartupLog(string prefix, string message)
        {
            // Do nothing
        }

        /// <summary>
        /// Initializes the shell.
        /// </summary>
        protected abstract void InitializeShell();

        /// <summary>
        /// Creates the shell or main window of the application.
        /// </summary>
        /// <returns>The shell of the application.</returns>
        /// <remarks>
        /// If the returned instance is a <see cref="DependencyObject"/>, the
        /// <see cref="IRegionManager"/> will be able to automatically configure it.
        /// </remarks>
        protected abstract DependencyObject CreateShell();
    }
}
