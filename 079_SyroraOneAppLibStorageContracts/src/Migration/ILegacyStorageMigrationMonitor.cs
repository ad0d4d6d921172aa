using System.Reactive;

namespace Syrora.OneApp.Lib.Storage.Contracts.Migration
{
    /// <summary>
    /// Signals once the legacy storage migration has completed; late subscribers still hear it.
    /// </summary>
    public interface ILegacyStorageMigrationMonitor : IObservable<Unit>
    {
    }
}
