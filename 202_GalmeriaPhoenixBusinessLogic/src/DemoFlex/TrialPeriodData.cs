/*
 * Holds a trial period and its modification date as a data contract serialized in Order sequence,
 * with a Clone that builds a new instance from both properties and equality that compares both
 * properties.
 */
using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.DemoFlex
{
    [DataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public sealed class TrialPeriodData
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "24.1")]
        public TrialPeriod TrialPeriod { get; set; }

        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "24.1")]
        public DateTime ModificationDate { get; set; }

        public TrialPeriodData Clone()
        {
            return new TrialPeriodData()
            {
                TrialPeriod = TrialPeriod,
                ModificationDate = ModificationDate
            };
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The runtime types must match exactly, so an object of any other type never equals
            // this one.
            if (obj.GetType() != GetType()) return false;

            return Equals((TrialPeriodData)obj);
        }



        private bool Equals(TrialPeriodData other)
        {
            return TrialPeriod == other.TrialPeriod
                   && ModificationDate.Equals(other.ModificationDate);
        }

        public override int GetHashCode()
        {
            // Multiplying by 397 before the XOR keeps equal halves from cancelling to zero, and it
            // hashes the same two properties that Equals compares.
            return (TrialPeriod.GetHashCode() * 397) ^ ModificationDate.GetHashCode();
        }
    }
}
