using Microsoft.Extensions.DependencyInjection;

namespace DeviceLayer.Managers.Tests;

internal sealed partial class Host
{
    /// <summary>
    /// The device layer is a library: its host program supplies the instruments it fits. The host of these tests fits
    /// instruments of every brand.
    /// </summary>
    static partial void AddInstrumentFilter(IServiceCollection services) =>
        services.AddSingleton<Syrora.MpHal.HIConnectionManager.IInstrumentFilterProvider>(new InstrumentBrands());

    private sealed class InstrumentBrands : Syrora.MpHal.HIConnectionManager.IInstrumentFilterProvider
    {
        public IEnumerable<string> SupportedInternalInstrumentBrandIds => ["*"];
    }
}
