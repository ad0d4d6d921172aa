/*
 * Describes an action by name, with the expected type of each input and output parameter.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.WorkflowProcessor
{
    public class ActionActivityDefinition
    {
        public string Name { get; set; }
        public IReadOnlyDictionary<string, Type> Input { get; set; }
        public IReadOnlyDictionary<string, Type> Output { get; set; }
    }
}
