namespace Galmeria.Phoenix {
    using System;

    /// <summary>
    /// used to annotate properties that are not included in e.g. NoaHearingTestDeviceSettings.IsEquivalent
    /// </summary>
    [AttributeUsage (AttributeTargets.Property | AttributeTargets.Field)]
    public class IgnoreInComparisonAttribute : Attribute {
        /// <summary>
        /// Both arguments are discarded; the attribute only marks the member, and nothing here
        /// reads the reason back.
        /// </summary>
        public IgnoreInComparisonAttribute (string reason, string redundantWith = null) : base () { }
    }
}
