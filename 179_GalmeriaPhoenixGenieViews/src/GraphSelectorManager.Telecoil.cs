using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.GenieViews
{
    public partial class GraphSelectorManager
    {
        // The response types a telecoil program's graphs keep; no caller names any, so the list is empty.
        private static readonly ResponseType[] TelecoilProgramSupportedTypes = { };
    }
}
