/*
 * A data-only chip command: it carries groups of variables, a HiidData value and end-user settings
 * as settable properties, and reports its class name as Name.
 */
using System.Collections.Generic;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.ChipService.InternalChipCommands
{
    internal class BackgroundPersistChipCommand : ChipCommand
    {
        public override string Name => nameof(BackgroundPersistChipCommand);
        public IEnumerable<IEnumerable<IVariable>> VariablesCollection { get; set; }

        public HiidData HiidData { get; set; }
        public IEnumerable<EndUserSettings> EndUserSettings { get; set; }
    }
}
