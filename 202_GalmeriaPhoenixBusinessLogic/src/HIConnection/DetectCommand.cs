/*
 * Named command whose Input and Output are read-only maps from string keys to untyped object
 * values.
 */
using System.Collections.Generic;

using Galmeria.Phoenix.BusinessLogic.HIConnection;

namespace Galmeria.Phoenix.BusinessLogic.HIConnection
{
    public class DetectCommand
    {
        public string Name { get; set; }
        public IReadOnlyDictionary<string, object> Input { get; set; }
        public IReadOnlyDictionary<string, object>  Output { get; set; }
    }
}
