/*
 * Lists the kinds of change to exportable data: none, content only, fitting id only, or both
 * together.
 */
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.DataTransferObjects;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    public enum ExportableDataModification
    {
        None,
        OnlyContent,
        OnlyFittingId,
        ContentAndFittingId
    }
}
