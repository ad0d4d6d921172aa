using System.Reflection;
using System.Xml.Linq;
using DryIoc;
using DryIoc.Microsoft.DependencyInjection;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.Composition;
using Galmeria.Phoenix.Application.Genie.Composition;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig.Core;
namespace Phoenix.Application.Tests;

/// <summary>The start's registrations (ContainerBuilder's order).</summary>
public static partial class StartComposition
{
    /// <summary>
    /// The product data the configuration database would hold: the device layer tests' instrument model (HIPC) and the
    /// brand's system variability model, written into a configuration database by MpConfig's own package writer and read by
    /// 012's HipcModelService and VariabilityModelService as MpConfig's composition creates them (as
    /// tests/Phoenix.BusinessLogic.Tests ProductModels do); written once per test run.
    /// </summary>
    private static readonly Lazy<IServiceProvider> ProductData = new(() =>
    {
        var model = new DeviceLayer.Engines.Tests.ModelFixture();
        // The program's brand (read by the fitting software's configuration, 285) and its system variability model (FSVM):
        // remote assistance is available.
        model.Host = services => new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(services);
        model.PackageDocuments.Add(("PlatformConfiguration", "BrandInfo", new XElement("BrandInfo", new XElement("ApplicationBrand", "Genie"))));
        // The FSVM: remote assistance is available; the fitting rationales the fitter may choose (the preference manager, 246, lists them).
        model.PackageDocuments.Add(("FSVM", "FSVM.Genie", new XElement("FSVM", new XElement("Variation", new XAttribute("Id", "RemoteAssistance"),
            new XAttribute("MultiSelection", "false"), new XElement("Variants", new XElement("Variant", new XAttribute("Id", "Available")))),
            new XElement("Variation", new XAttribute("Id", "FittingRationale"), new XAttribute("MultiSelection", "true"),
                new XElement("Variants", new XElement("Variant", new XAttribute("Id", "NALNL2")))))));
        return model.Compose();
    });

    /// <summary>
    /// The common application data folder whose "ConfigurationData" holds the product data's configuration database: the
    /// installation's data folder (the "CommonApplicationData" setting) where the program's own configuration reader finds it.
    /// </summary>
    public static string ProductDataFolder =>
        ProductData.Value.GetRequiredService<Syrora.MpConfig.Core.IServiceConfigurationProvider>().LookupValue("CommonApplicationData");

    /// <summary>
    /// The start's registrations (every service the start composes has its class), and the service locator set.
    /// </summary>
    public static IContainer Compose()
    {
        // The registrations ContainerBuilder runs, in its order: the bootstrapper's (Prism, bootstrapper services), the
        // configuration's, the business logic's (its [Export]s and the cloud transport), the hardware abstraction's, the
        // device layer's (its shared part; the Windows parts are not in this net10.0 test), the emulation and extension
        // compositions, the application's, the brand's; then the service collection is populated into the container.
        var container = new Container().WithDependencyInjectionAdapter();
        var registrator = (IRegistrator)container;
        var serviceCollection = new ServiceCollection();
        new Galmeria.Phoenix.Application.Bootstrapper.Composition.ContainerConfiguration().Configure(registrator);
        new Galmeria.Phoenix.Common.Composition.Windows.ContainerConfiguration().Configure(serviceCollection);
        new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(serviceCollection);
        Syrora.MpConfig.Composition.ContainerConfiguration.Configure(serviceCollection);
        new Galmeria.Phoenix.BusinessLogic.Composition.ContainerConfiguration().Configure(registrator);
        new Galmeria.Phoenix.BusinessLogic.Composition.CloudTransportExportsProvider().RegisterExports(registrator);
        new Galmeria.Phoenix.HardwareAbstraction.Composition.ContainerConfiguration().Configure(registrator);
        // The device layer's Windows composition runs its Windows parts (122: the medium detection manager over the host's
        // programming media, here the wired medium of the hearing-instrument stand-in), then this shared one.
        new Syrora.MpHal.MediumDetectionManager.Composition.ContainerConfiguration().Configure(serviceCollection);
        serviceCollection.AddSingleton<Syrora.MpHal.MediumService.IMediumDetection>(new HearingInstrument.StandIn.WiredMediumDetection());
        serviceCollection.AddSingleton<Syrora.MpHal.MediumService.IMediumService>(
            new HearingInstrument.StandIn.HearingInstrumentMediumService(new HearingInstrument.StandIn.HearingInstrumentDevice(), "Left"));
        new Syrora.MpHal.Composition.Common.ContainerConfiguration().Configure(serviceCollection);
        Syrora.MpHal.Composition.Common.Extensions.EmulationComposition.Composition.Configure(serviceCollection);
        new Syrora.MpHal.Composition.Extensions.ContainerConfiguration().Configure(serviceCollection);
        new Galmeria.Phoenix.Application.Composition.ContainerConfiguration().Configure(registrator);
        new GenieCompositionExportProvider().RegisterExports(registrator);
        container.Populate(serviceCollection);
        container.RegisterInstance(ProductData.Value.GetRequiredService<Syrora.MpConfig.IQueryHipcModel>(), IfAlreadyRegistered.Replace);
        container.RegisterInstance(ProductData.Value.GetRequiredService<Syrora.MpConfig.IQueryVariabilityModel>(), IfAlreadyRegistered.Replace);
        // As DryIocBootstrapper.ConfigureServiceLocator.
        var serviceLocator = container.Resolve<IServiceLocator>();
        ServiceLocator.SetLocatorProvider(() => serviceLocator);
        return container;
    }
}
