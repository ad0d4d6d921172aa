/*
 * Holds an HI command's name and its named input values.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService
{
    public class HiCommandInfo
    {
        public string CommandName { get; set; }
        public IDictionary<string, object> Input { get; set; }
    }
}
