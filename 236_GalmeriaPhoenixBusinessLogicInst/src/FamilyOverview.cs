/*
 * Carries a serializable overview made of lists of family keys, styles, battery sizes, fitting
 * levels, selectable and fixed capabilities and attachment methods. Clone starts from a memberwise
 * copy and then replaces every array, so a caller can change the copy's arrays without touching
 * the original's. Family keys are cloned one by one.
 */
using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager
{
    [DataContract]
    public class FamilyOverview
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
        public string[] SelectableCapabilities { get; set; }

        [DataMember]
        public string[] FixedCapabilities { get; set; }

        [DataMember]
        public string[] AttachmentMethods { get; set; }

        public FamilyOverview Clone()
        {
            var clone = (FamilyOverview)MemberwiseClone();

            clone.FamilyKey = this.FamilyKey.CloneFamilies();
            clone.Styles = this.Clone(this.Styles);
            clone.BatterySizes = this.Clone(this.BatterySizes);
            clone.FittingLevels = this.Clone(this.FittingLevels);
            clone.SelectableCapabilities = this.Clone(this.SelectableCapabilities);
            clone.FixedCapabilities = this.Clone(this.FixedCapabilities);
            clone.AttachmentMethods = this.Clone(this.AttachmentMethods);

            return clone;
        }

        private T[] Clone<T>(T[] input)
        {
            if (input == null)
                return null;

            // Null stays null and an empty array maps to the shared empty array. Otherwise
            // Array.Clone makes a shallow copy, which is enough for string elements because
            // strings are immutable.
            return input.Length == 0 ? Array.Empty<T>() : (T[])input.Clone();
        }
    }
}
