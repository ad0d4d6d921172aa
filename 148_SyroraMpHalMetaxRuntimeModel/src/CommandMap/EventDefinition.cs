/*
 * Extends the base definition with a one-byte event code.
 */
namespace Syrora.MpHal.MetaxRuntimeModel.CommandMap
{
    internal class EventDefinition : BaseDefinition
    {
        internal byte EventCode { get; set; }
    }
}
