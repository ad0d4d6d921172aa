/*
 * Executes chip commands asynchronously, returning a ChipCommand, and exposes the target model's
 * HiidData.
 */
using Syrora.MpHal.HearingInstrumentContracts;
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService
{
    public interface IChipControllerProvider
    {
        Task<ChipCommand> ExecuteChipCommandAsync(ChipCommand chipCommand);
        HiidData TargetModel { get; }
    }
}
