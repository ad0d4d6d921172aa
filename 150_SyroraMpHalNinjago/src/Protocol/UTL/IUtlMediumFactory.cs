/*
 * Creates a UTL medium on top of a given PIF2 protocol.
 */
using Syrora.MpHal.MediumService;
using Syrora.MpHal.Ninjago.Protocol.PIF2;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    internal interface IUtlMediumFactory
    {
        IUtlMedium Create(IPif2Protocol pif2Protocol);
    }
}
