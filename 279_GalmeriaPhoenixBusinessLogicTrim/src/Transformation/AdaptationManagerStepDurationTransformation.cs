/*
 * Translates the "AdaptationTimePerStep" day count into named duration keys from a fixed map of
 * seven entries, and back again. GetTrimmer truncates the prod reg to an int, offers every map
 * name as a possible value and selects the one that matches. For an unmapped count it logs an
 * error and sets an empty value. Execute does the reverse lookup from the chosen name to its day
 * count. When the stored value differs by Comparer it writes the new count and resets the session
 * id; it returns whether the integer day count changed.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class AdaptationManagerStepDurationTransformation : AdaptationManagerCommon, ITrimmerTransformation, ILoggable
    {
        /// <summary>
        /// Text resources (SFTRAD-83, Chapter 5.8.3), "Progression step duration"
        /// </summary>
        private static readonly IReadOnlyDictionary<int, string> DurationMap = new Dictionary<int, string>
        {
            { 7, "OneWeek" }, 
            { 14, "TwoWeeks" }, 
            { 21, "ThreeWeeks" }, 
            { 30, "OneMonth" }, 
            { 60, "TwoMonths" }, 
            { 90, "ThreeMonths" }, 
            { 120, "FourMonths" }
        };

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public AdaptationManagerStepDurationTransformation([Instance(IsOptional = true)] ILogging<AdaptationManagerStepDurationTransformation> logging = null)
        {
            Logging = logging;
        }

        public string Name => nameof(AdaptationManagerStepDurationTransformation);

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            // Truncated before lookup, so a stored 7.9 matches 7, "OneWeek".
            var stepDuration = (int)arguments.GetProdReg<DoubleProdRegs>("AdaptationTimePerStep").Value;
            // A miss yields the default pair (key 0, null value), which fails the key comparison
            // below whenever the duration is not 0.
            var kvp = DurationMap.FirstOrDefault(e => e.Key == stepDuration);
            if (kvp.Key != stepDuration)
            {
                this.Log().Error("Unexpected step duration {0}. Extend the durationMap", stepDuration);
            }

            var states = DurationMap.Select(e => e.Value);
            return new TrimmerState
            {
                TrimmerValue = new Trimmer
                {
                    IsReadOnly = arguments.TrimmerDefinition.Trimmer.IsReadOnly, 
                    PossibleValues = states.ToArray(), 
                    Value = kvp.Key == stepDuration ? kvp.Value : string.Empty
                }
            };
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            var action = arguments.TrimmerChangeAction;

            // Try to convert the possible value to a matching key
            var durationValue = DurationMap.FirstOrDefault(e => e.Value.Equals(action.Value));
            if (string.IsNullOrEmpty(durationValue.Value))
            {
                this.Log().Error("Unexpected state {0}", action.Value);
                return false;
            }

            var prodInfo = arguments.GetProdReg<DoubleProdRegs>("AdaptationTimePerStep");
            var currDuration = (int)prodInfo.Value;
            if (!Comparer.Equals(prodInfo.Value, durationValue.Key))
            {
                prodInfo.Value = durationValue.Key;
                ResetSessionId(arguments);
            }

            // Compares the truncated old count with the new key: changing 14 to 30 ("OneMonth")
            // returns true, and choosing the current duration returns false.
            return currDuration != durationValue.Key;
        }
    }
}
