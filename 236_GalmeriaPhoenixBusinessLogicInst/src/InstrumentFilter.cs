/*
 * Holds serializable filter criteria for instruments: family keys, styles, battery sizes, fitting
 * levels, hardware capabilities, sides and a version string. Clone builds a new filter with copied
 * arrays and cloned family keys, and keeps nulls as null. The debugger display joins the non-empty
 * arrays into a short string.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    [DataContract]
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class InstrumentFilter
    {
        [DataMember]
        public FamilyKey[] FamilyKey { get; set; }

        [DataMember]
        public string[] Styles { get; set; }

        [DataMember]
        public string[] BatterySizes { get; set; }

        [DataMember]
        public string[] FittingLevels { get; set; }

        [DataMember]
        public string[] HardwareCapabilities { get; set; }

        [DataMember]
        public StrictSide[] Sides { get; set; }

        [DataMember]
        public string Version { get; set; }

        /// <summary>
        /// Unlike FamilyOverview.Clone, this copies an empty array instead of swapping in the
        /// shared empty array. String.Clone returns the same instance, which is harmless because
        /// strings are immutable.
        /// </summary>
        public InstrumentFilter Clone()
        {
            return new InstrumentFilter
            {
                FamilyKey = this.FamilyKey.CloneFamilies(),
                Styles = (string[])Styles?.Clone(),
                BatterySizes = (string[])BatterySizes?.Clone(),
                FittingLevels = (string[])FittingLevels?.Clone(),
                HardwareCapabilities = (string[])HardwareCapabilities?.Clone(),
                Sides = (StrictSide[])Sides?.Clone(),
                Version = (string)Version?.Clone()
            };
        }

        private string DebuggerDisplay()
        {
            // Each non-empty array appears as "(a,b)." in this order, and empty or null arrays add
            // nothing. Battery sizes and the version are not shown.
            return $"{GetDebuggerValue(FamilyKey)}" +
                   $"{GetDebuggerValue(Styles)}" +
                   $"{GetDebuggerValue(FittingLevels)}" +
                   $"{GetDebuggerValue(Sides)}" +
                   $"{GetDebuggerValue(HardwareCapabilities)}" +
                   $"{GetDebuggerValue(HardwareCapabilities)}";
        }

        private string GetDebuggerValue<T>(T[] input)
        {
            if (input == null || input.Length == 0)
                return string.Empty;

            // The join relies on each element's ToString. Removing the HIPC model, fitting-level
            // and style prefixes turns "HIPC.Style.X" into "X".
            var value = string.Join(",", input)
                .Replace("HIPC.InternalInstrumentModel.", string.Empty)
                .Replace("HIPC.FittingLevel.", string.Empty)
                .Replace("HIPC.Style.", string.Empty);

            return $"({value}).";
        }
    }
}
