using DryIoc;
using DryIoc.Microsoft.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

/// <summary>
/// Composes the business logic the way the program's start does, in its DryIoc container: the common services (284) and the
/// business logic as its composition (565's <see cref="Galmeria.Phoenix.BusinessLogic.Composition.ContainerConfiguration"/>)
/// loads it from the business-logic assemblies beside it, with what the caller adds registered last (the tests' listener
/// as the broker the business logic reports to, the installed product models).
/// </summary>
internal static class ExportComposition
{
    public static IContainer Compose(Action<IServiceCollection> outside)
    {
        var container = new Container().WithDependencyInjectionAdapter();
        var services = new ServiceCollection();
        new Galmeria.Phoenix.Common.Composition.Windows.ContainerConfiguration().Configure(services);
        container.Populate(services);
        new Galmeria.Phoenix.BusinessLogic.Composition.ContainerConfiguration().Configure(container);
        var more = new ServiceCollection();
        outside(more);
        container.Populate(more);
        return container;
    }

    /// <summary>
    /// As above, joined in one container with the instrument side as the program joins it: the business logic (with the
    /// hardware-abstraction facade 227 and the transformation engine 278 among its assemblies) over the device layer as its
    /// programs compose it (120 + 087, on the wired hearing-instrument stand-in, see tests/DeviceLayer.Managers.Tests), and
    /// the fitting software's configuration (285), all over one configuration database that holds the product models the
    /// given action describes (see <see cref="ProductModels.Describe"/>). The device layer's registrations come first, then
    /// the common services and the business logic, then the fitting software's configuration and the caller's.
    /// </summary>
    public static IContainer Compose(Action<DeviceLayer.Engines.Tests.ModelFixture> productModels, Action<IServiceCollection> outside)
    {
        IServiceCollection services = null;
        var businessLogicAt = 0;
        _ = new DeviceLayer.Managers.Tests.Host(host =>
        {
            services = host;
            businessLogicAt = host.Count;
            new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(host);
            // The instruments the fitting software fits, as its start's container build (176) registers them.
            host.AddSingleton<Syrora.MpHal.HIConnectionManager.IInstrumentFilterProvider>(new Galmeria.Phoenix.Application.Bootstrapper.AllInstrumentFilterProvider());
            outside(host);
        }, productModels);

        var container = new Container().WithDependencyInjectionAdapter();
        container.Populate(services.Take(businessLogicAt));
        var common = new ServiceCollection();
        new Galmeria.Phoenix.Common.Composition.Windows.ContainerConfiguration().Configure(common);
        container.Populate(common);
        new Galmeria.Phoenix.BusinessLogic.Composition.ContainerConfiguration().Configure(container);
        container.Populate(services.Skip(businessLogicAt));
        return container;
    }
}
