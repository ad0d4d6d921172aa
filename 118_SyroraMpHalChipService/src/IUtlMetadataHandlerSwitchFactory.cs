/*
 * Creates a UTL metadata handler switch bound to one medium session.
 */
using Syrora.MpHal.Ninjago.Protocol.UTL;

namespace Syrora.MpHal.ChipService
{
    internal interface IUtlMetadataHandlerSwitchFactory
    {
        IUtlMetadataHandlerSwitch Create(IMediumSession mediumSession);
    }
}
