/*
 * Holds the source program id and its sided slot configuration for one program transfer map entry,
 * both set once at construction.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine
{
    public class SourceProgramTransferInfo
    {
        public ProgramId SourceProgramId { get; }

        public Sideable<SlotConfiguration> SlotConfiguration { get; }

        public SourceProgramTransferInfo(ProgramId sourceProgramId, Sideable<SlotConfiguration> slotConfiguration)
        {
            SourceProgramId = sourceProgramId;
            SlotConfiguration = slotConfiguration;
        }
    }
}
