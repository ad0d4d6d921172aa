/*
 * Implements a do-nothing modifier strategy registered under the Legacy key. Each method only logs
 * a warning. CalcPossibleDeltaSteps leaves the session untouched, CreatePossibleStateValues offers
 * the single state "0", and DoStateChange reports no change. ModifierStrategySelector returns a
 * Legacy strategy when no strategy matches the requested one.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    /// Stategy that is doing nothing; used a fallback in case of a programming error
    /// </summary>
    [Export(typeof(IModifierStrategy), IsSingleton = true)]
#pragma warning disable CA1001 // Do not declare types that create disposable members
    internal class ModifierStrategyFallback : IModifierStrategy, ILoggable
#pragma warning restore CA1001 // Do not declare types that create disposable members
    {
        /// <summary>
        /// The Legacy key is what the selector's fallback search looks for.
        /// </summary>
        public FeedbackLimitProgramData.ModifierStrategies ModifierStrategies => FeedbackLimitProgramData.ModifierStrategies.Legacy;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public ModifierStrategyFallback([Instance(IsOptional = true)] ILogging<ModifierStrategyFallback> logging = null)
        {
            this.Logging = logging;
        }


        public void CalcPossibleDeltaSteps(FeedbackLimitProgramData session, MatrixDoubleProdRegs reducedGain)
        {
            this.Log().Warn($"{nameof(CalcPossibleDeltaSteps)}: Dummy ModifierStrategyEmpty");
        }

        public string[] CreatePossibleStateValues(FeedbackLimitProgramData sessionData)
        {
            this.Log().Warn($"{nameof(CreatePossibleStateValues)}: Dummy ModifierStrategyEmpty");
            // A single state "0" keeps the state list non-empty.
            return new[]{"0"};
        }

        public bool DoStateChange(TrimmerChangeArguments arg)
        {
            this.Log().Warn($"{nameof(DoStateChange)}: Dummy ModifierStrategyEmpty");
            // False tells the caller that nothing was modified.
            return false;
        }
    }
}
