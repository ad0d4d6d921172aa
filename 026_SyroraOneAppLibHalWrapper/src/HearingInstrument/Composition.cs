/*
 * Registers the HAL instrument converter and the HI data supplier against their interfaces in a
 * DryIoc registrator.
 */
using DryIoc;
using Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument.Infrastructure.Conversion;

namespace Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument;

public static class Composition
{
    public static void Register(IRegistrator registrator)
    {
        registrator.Register<IHalInstrumentConverter, HalInstrumentConverter>();
        registrator.Register<IHiDataSupplier, HiDataSupplier>();
    }
}
