
/*
 * Chooses the NVRAM write strategy per instrument: instruments flagged as WFU get the SOPI
 * strategy and all others the Aurora strategy, each as a new instance.
 */
namespace Syrora.MpHal.ChipService;

internal class WriteNvRamStrategyFactory : IWriteNvRamStrategyFactory
{
    public IWriteNvRamStrategy Create(InstrumentDetails detectedInstrument, IExecutionContextExclusive executionContext)
    {
        if (detectedInstrument.IsWfuInstrument)
        {
            return new WriteNvRamSopiStrategy(executionContext);
        }

        return new WriteNvRamAuroraStrategy(executionContext);
    }
}
