/*
 * Contract giving integer thresholds for a rule-state type parameter.
 */
namespace Galmeria.Phoenix.BusinessLogic.PersonalizationEngine
{
    public interface IThresholdsLookup
    {
        int[] GetThresholds<TRuleState>();
    }
}
