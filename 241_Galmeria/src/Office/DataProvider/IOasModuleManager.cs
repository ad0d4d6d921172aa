/*
 * Lists the modules the office system makes available.
 */
using System.Collections.Generic;

namespace Galmeria.Office.DataProvider
{
    public interface IOasModuleManager
    {
        IEnumerable<IOasModule> AvailableModules { get; }
    }
}
