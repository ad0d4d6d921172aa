/*
 * Holds a serializable register request made of a side, request type, package identification and
 * communication mode, with value equality: the public Equals screens null, identity and type
 * before the private overload compares all four members.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    [DataContract(Name = "RegisterRequest", Namespace =
        "http://schemas.datacontract.org/2004/07/Galmeria.Hattori.BusinessLogic.RegisterRequestRetryQueue")]
    public sealed class RegisterRequest
    {
        [DataMember]
        public Phoenix.StrictSide Side { get; set; }

        [DataMember]
        public RegisterRequestType RequestType { get; set; }

        [DataMember]
        public UpdatePackageIdentificationData IdentificationData { get; set; }

        [DataMember]
        public UpgradeCommunicationMode UpgradeCommunicationMode { get; set; }



        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;

            return Equals((RegisterRequest) obj);
        }

        private bool Equals(RegisterRequest other)
        {
            if (other == null)
                return false;

            // Static object.Equals treats two null IdentificationData values as equal and
            // otherwise uses that type's Equals.
            return Side == other.Side && RequestType == other.RequestType && UpgradeCommunicationMode == other.UpgradeCommunicationMode &&
                   Equals(IdentificationData, other.IdentificationData);
        }

        public override int GetHashCode()
        {
            // Each step multiplies by 397 and XORs in the next member, and a null
            // IdentificationData adds 0; for example, Side 1, RequestType 2 and the rest 0 gives
            // ((397^2)*397)*397 = 62885991.
            return ((((int) Side * 397) ^ (int) RequestType) * 397 ^ (int) UpgradeCommunicationMode) * 397 ^
                   (IdentificationData != null ? IdentificationData.GetHashCode() : 0);
        }
    }
}
