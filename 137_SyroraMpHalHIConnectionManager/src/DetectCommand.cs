/*
 * One named detect command with input values by name and an Output map of the same shape;
 * ExecuteDetectCommandAsync takes and returns this type.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.HIConnectionManager
{
    public class DetectCommand
    {
        public String Name { get; set; }

        public IReadOnlyDictionary<string, object> Input { get; set; }

        public IReadOnlyDictionary<string, object> Output { get; set; }
    }
}
