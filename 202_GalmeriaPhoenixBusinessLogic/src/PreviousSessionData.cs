/*
 * Two session objects that each copy themselves through Copy: one holds a left and right flag
 * pair, the other a manual-gain flag and an optional gain spectrum, and carries a Name constant.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [SessionDataContract]
    public class PreviousSessionData : IGenericDataObject
    {
        public IGenericDataObject Copy()
        {
            // A new Sideable is built from the Left and Right values rather than shared, so
            // changing the copy's sides leaves the original unchanged.
            return new PreviousSessionData
            {
                DifferentSerialNumber = new Sideable<bool>
                {
                    Left = this.DifferentSerialNumber.Left,
                    Right = this.DifferentSerialNumber.Right
                }
            };
        }

        [DataMember(Order = 10)]
        public Sideable<bool> DifferentSerialNumber { get; set; } = new Sideable<bool>();
    }

    [SessionDataContract]
    public class VerifitTemporaryData : IGenericDataObject
    {
        public const string Name = "VerifitTemporaryData";

        public bool IsGainManuallyChanged { get; set; }

        public Spectrum VerifitDeltaGain { get; set; }
        
        public IGenericDataObject Copy()
        {
            // A null spectrum stays null in the copy.
            return new VerifitTemporaryData
            {
                IsGainManuallyChanged = IsGainManuallyChanged,
                VerifitDeltaGain = VerifitDeltaGain?.Copy(),
            };
        }
    }
}
