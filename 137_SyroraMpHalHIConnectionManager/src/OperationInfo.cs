/*
 * Describes one detect operation: its name and the expected .NET type of each input and output
 * parameter by name.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.HIConnectionManager
{
    public class OperationInfo
    {
        public string Name { get; set; }
        public IReadOnlyDictionary<string, Type>  InputParameters { get; set; }
        public IReadOnlyDictionary<string, Type>  OutputParameters { get; set; }
}
}
