/*
 * Session data contract pairing a selectability flag with a RationaleLimitation reason, tagged
 * non-PII and valid from 23.2.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
// using Phoenix.Core;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataDictionary(DataSensitivity = Sensitivity.NonPii, Type = "Data", Service = "Godzilla")]
    [SessionDataContract]
    [DataContract]
    public class IsSelectable
    {
        [DataMember]
        [DataDictionary(ValidFrom = "23.2")]
        public bool Value { get; set; }

        [DataMember]
        [DataDictionary(ValidFrom = "23.2")]
        public RationaleLimitation Reason { get; set; }

        /// <summary>
        /// Assigns both members straight across and calls no Copy on Reason. Rationale.Copy relies
        /// on this method to duplicate its IsSelectable.
        /// </summary>
        public IsSelectable Copy()
        {
            return new IsSelectable
            {
                Value = this.Value, Reason = this.Reason
            };
        }
    }
}
