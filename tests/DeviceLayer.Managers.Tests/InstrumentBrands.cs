using Microsoft.Extensions.DependencyInjection;

namespace DeviceLayer.Managers.Tests;

internal sealed partial class Host
{
    /// <summary>
    /// The device layer is a library: its host program supplies the instruments it fits. The host of these tests is the
    /// fitting software, whose start (176 ContainerBuilder) registers its filter of every brand.
    /// </summary>
    static partial void AddInstrumentFilter(IServiceCollection services) =>
        services.AddSingleton<Syrora.MpHal.HIConnectionManager.IInstrumentFilterProvider>(new Galmeria.Phoenix.Application.Bootstrapper.AllInstrumentFilterProvider());
}
