/*
 * Holds the values read back from an instrument that the validation handlers compare: its fitting
 * id, its application state map and its software revision string.
 */
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.HIConnectionManager.HIStateValidation
{
    public class HIStateValidatedData
    {
        public Guid FittingId { get; set; }
        public Dictionary<string, object> AppState { get; set; }
        public string SoftwareRevisionString { get; set; }
    }
}
