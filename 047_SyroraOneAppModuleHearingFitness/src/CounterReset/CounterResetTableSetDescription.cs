/*
 * Describes the counter-reset table set to the storage library. Its set name and the one table it
 * uses are both hf_counterreset, the table the command builders work on.
 */
using Syrora.OneApp.Lib.Storage.ImplementationContracts;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;
using System.Collections.Generic;

namespace Syrora.OneApp.Module.HearingFitness.Storage.CounterReset
{
    public class CounterResetTableSetDescription : ITableSetDescription<Contracts.CounterReset.CounterReset>
    {
        public string TableSetName => "hf_counterreset";

        public IEnumerable<string> UtilizedTableNames => new[] { "hf_counterreset" };
    }
}
