/*
 * Describes an operation by name, mapping each input and output parameter name to its Type.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.HIConnection
{
    public class OperationInfo
    {
        public string Name { get; set; }
        public IReadOnlyDictionary<string, Type> InputParameters { get; set; }
        public IReadOnlyDictionary<string, Type> OutputParameters { get; set; }
    }
}
