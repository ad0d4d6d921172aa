using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    /// <summary>
    /// Warnings that need to be dynamically verified, because they are dependent on source/receiver combinations.
    /// </summary>
    /// <remarks>
    /// Please note that static warnings are based on instruments only
    /// therefore they are part of <see cref="InstrumentData"/> (e.g. <see cref="InstrumentData.HighPowerHazard"/>).
    /// This method is meant to be used for dynamic warnings only.
    /// </remarks>
    [ServiceContract]
    public interface IInstrumentHazardsWarningValidator
    {
        /// <summary>
        /// Returns which high-power warning applies to the given instruments, or None.
        /// </summary>
        [OperationContract, Phoenix.SkipQueue]
        HighPowerHazardWarning HighPowerHazardWarning(InstrumentKey[] instrumentKeys, bool childSafetyApplicable);
        /// <summary>
        /// Same check for a single instrument with a named receiver, since the warning depends on
        /// the source and receiver pair.
        /// </summary>
        [OperationContract(Name = "HighPowerHazardWarningForReceiver"), Phoenix.SkipQueue]
        HighPowerHazardWarning HighPowerHazardWarning(InstrumentKey instrumentKey, bool childSafetyApplicable, string receiver);
        /// <summary>
        /// hasCros is passed in because the child-safety outcome also depends on a CROS setup.
        /// </summary>
        [OperationContract, Phoenix.SkipQueue]
        bool IsChildSafetyHazard(InstrumentKey[] instrumentKeys, bool childSafetyApplicable, bool hasCros);
        [OperationContract, Phoenix.SkipQueue]
        bool IsEarmouldHazard(InstrumentKey[] instrumentKeys, bool childSafetyApplicable);
    }

    /// <summary>
    /// None means no high-power warning is needed.
    /// </summary>
    public enum HighPowerHazardWarning
    {
        None,
        Warning711,
        Warning2cc,
        // Names callers use
        NotApplicable = None,
        HighPowerHazard = 10,
        HighPowerHazardStyleSpecificWarningTextEarPairs = 11,
        // The bilateral fitting of a newborn (age 0), for which 174's hazard warning module requests its own notification (own value)
        Age0Bilateral = 12,
    }
}
