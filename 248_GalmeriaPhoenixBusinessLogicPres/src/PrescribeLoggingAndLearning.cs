/*
 * Writes the LoggingAndLearning unit. With data logging enabled, Config is Logging and SessionId
 * is the rounded number of seconds since a fixed epoch; otherwise Config is Off and SessionId is
 * 0.
 */
using System;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeLoggingAndLearning : IPrescribeUnit
    {
        public string ProdRegsUnitName
        {
            get { return "LoggingAndLearning"; }
        }

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            DateTime january2015 = new DateTime(2015, 1, 1);
            // Read from the clock on each call, so calls a second or more apart get different ids.
            // Math.Round rounds halves to even, so 2.5 gives 2.
            var secondsSinceJanuary2015 = (DateTime.UtcNow - january2015).TotalSeconds;

            ProdRegsUnit unitResult = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
                {
                    ["Config", false] = prescribeContext.PreferenceData.DataLoggingEnabled ? "Logging" : "Off", 
                    ["SessionId", false] = prescribeContext.PreferenceData.DataLoggingEnabled ? Math.Round(secondsSinceJanuary2015) : 0
                }.ToProdRegsUnit();

            return unitResult;
        }
    }
}
