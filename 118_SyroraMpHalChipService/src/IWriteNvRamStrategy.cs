/*
 * Declares an asynchronous write of grouped variable collections and a fitting-state variable for
 * a detected instrument, with optional end-user settings that default to null. A factory builds
 * one strategy per instrument and exclusive execution context.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.ChipService
{
    public interface IWriteNvRamStrategy
    {
        Task WriteAsync(InstrumentDetails detectedInstrument, IEnumerable<IEnumerable<IVariable>> variablesCollection, IVariable fittingStateVariable, CancellationToken cancellationToken, IEnumerable<EndUserSettings> endUserSettings = null);
    }

    internal interface IWriteNvRamStrategyFactory
    {
        IWriteNvRamStrategy Create(InstrumentDetails detectedInstrument, IExecutionContextExclusive executionContext);
    }
}
