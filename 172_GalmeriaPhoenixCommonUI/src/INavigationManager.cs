/*
 * Blocks and releases named elements under a context string, and reports whether an element is
 * blocked at all or within one given context.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI
{
    public interface INavigationManager
    {
        void BlockElements(IEnumerable<string> elementNames, string context);

        void ReleaseElements(IEnumerable<string> elementNames, string context);

        bool IsElementBlocked(string elementName);

        bool IsElementBlocked(string elementName, string context);
    }
}
