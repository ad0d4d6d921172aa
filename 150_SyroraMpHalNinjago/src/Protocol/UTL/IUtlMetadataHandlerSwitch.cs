/*
 * A single yes-or-no query on whether metadata handling is internal.
 */
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    public interface IUtlMetadataHandlerSwitch
    {
        bool IsMetadataHandlingInternal();
    }
}
