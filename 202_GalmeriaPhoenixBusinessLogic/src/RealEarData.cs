/*
 * Holds one serializable set of real-ear measurement data: data origins, a free-field angle,
 * measured and correction spectra, modification timestamps, measurement setup, acoustics
 * configuration and a Verifit RECD measurement. The DataMember Order values fix the order in which
 * members are serialized. Copy builds an independent instance, and Equals and GetHashCode both
 * cover all twelve properties, so equal instances hash alike.
 */
using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;
using Spectrum = Galmeria.Phoenix.Spectrum;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service=nameof(Service.Godzilla))]
    [SessionDataContract]
    public class RealEarData : IEquatable<RealEarData>, IDeepCopy
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom="20.2")]
        public RealEarDataOrigin DataOriginRECD { get; set; }

        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom="20.2")]
        public RealEarDataOrigin DataOriginREUG { get; set; }

        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom="20.2")]
        public FreeFieldAngle FreeFieldAngle { get; set; }

        /// <summary>
        /// Spectrum here is Galmeria.Phoenix.Spectrum, through the using alias at the top.
        /// </summary>
        [DataMember(Order = 40)]
        [DataDictionary(ValidFrom="22.1", Comment = "removed SpectrumWithUnit property")]
        public Spectrum MeasuredRECD { get; set; }

        [DataMember(Order = 50)]
        [DataDictionary(ValidFrom="22.1", Comment = "removed SpectrumWithUnit property")]
        public Spectrum MeasuredREUG { get; set; }

        [DataMember(Order = 60)]
        [DataDictionary(ValidFrom="20.2")]
        public DateTime ModificationDateRECD { get; set; }

        [DataMember(Order = 70)]
        [DataDictionary(ValidFrom="20.2")]
        public DateTime ModificationDateREUG { get; set; }

        [DataMember(Order = 80)]
        [DataDictionary(ValidFrom="20.2")]
        public RECDMeasurementSetup RECDMeasurementSetup { get; set; }

        [DataMember(Order = 90)]
        [DataDictionary(ValidFrom="22.1", Comment = "removed SpectrumWithUnit property")]
        public Spectrum Correction { get; set; }

        [DataMember(Order = 100)]
        [DataDictionary(ValidFrom="20.2")]
        public DateTime REAGModificationDate { get; set; }
        
        [DataMember(Order = 110)]
        [DataDictionary(ValidFrom="20.2")]
        public AcousticsConfiguration RECDMeasurementAcousticsConfiguration { get; set; }
        [DataMember(Order = 120)]
        [DataDictionary(ValidFrom="20.2")]
        public VerifitRECD VerifitMeasuredRECD { get; set; }
        
        /// <summary>
        /// Returns a new instance with the same values.
        /// </summary>
        public RealEarData Copy()
        {
            // Spectrum, AcousticsConfiguration and VerifitRECD members are duplicated through
            // their own Copy, and a null stays null. Members that are cast to int in GetHashCode,
            // and the DateTime members, are value types and are assigned directly. A new
            // reference-typed member left out here would be shared between the original and the
            // copy.
            return new RealEarData
            {
                MeasuredRECD = MeasuredRECD?.Copy(),
                MeasuredREUG = MeasuredREUG?.Copy(),
                DataOriginRECD = DataOriginRECD,
                RECDMeasurementSetup = RECDMeasurementSetup,
                DataOriginREUG = DataOriginREUG,
                FreeFieldAngle = FreeFieldAngle,
                ModificationDateRECD = ModificationDateRECD,
                ModificationDateREUG = ModificationDateREUG,
                RECDMeasurementAcousticsConfiguration = RECDMeasurementAcousticsConfiguration?.Copy(),
                VerifitMeasuredRECD = VerifitMeasuredRECD?.Copy(),
                Correction = Correction?.Copy(),
                REAGModificationDate = REAGModificationDate
            };
        }

        /// <summary>
        /// The explicit IDeepCopy implementation returns the same typed copy as an object, so
        /// callers using the interface get identical behaviour.
        /// </summary>
        object IDeepCopy.Copy()
        {
            return Copy();
        }

        public bool Equals(RealEarData other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // The static object.Equals calls count two nulls as equal and otherwise call the first
            // argument's Equals. DateTime equality compares ticks only, so timestamps that differ
            // only in Kind are equal. Any member added here must also be added to GetHashCode.
            return DataOriginRECD == other.DataOriginRECD && DataOriginREUG == other.DataOriginREUG && FreeFieldAngle == other.FreeFieldAngle && Equals(MeasuredRECD, other.MeasuredRECD) && Equals(MeasuredREUG, other.MeasuredREUG) && Equals(ModificationDateRECD, other.ModificationDateRECD) && Equals(ModificationDateREUG, other.ModificationDateREUG) && RECDMeasurementSetup == other.RECDMeasurementSetup && Equals(Correction, other.Correction) && REAGModificationDate.Equals(other.REAGModificationDate) && Equals(RECDMeasurementAcousticsConfiguration, other.RECDMeasurementAcousticsConfiguration) && Equals(VerifitMeasuredRECD, other.VerifitMeasuredRECD);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // The exact type check means a subclass instance never equals a base instance, which
            // keeps the comparison symmetric and makes the cast below safe.
            if (obj.GetType() != GetType())
                return false;
            return Equals((RealEarData)obj);
        }

        public override int GetHashCode()
        {
            // The unchecked block lets the repeated multiplications wrap around on overflow
            // instead of throwing in a checked build.
            unchecked
            {
                var hashCode = (int)DataOriginRECD;
                // Each step multiplies the running value by 397 and XORs in the next member. For
                // example, origins 1 and 2 give 1 * 397 = 397, and 397 XOR 2 = 399.
                hashCode = (hashCode * 397) ^ (int)DataOriginREUG;
                hashCode = (hashCode * 397) ^ (int)FreeFieldAngle;
                // A null member adds 0, which matches Equals treating two nulls as equal.
                hashCode = (hashCode * 397) ^ (MeasuredRECD?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (MeasuredREUG?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ ModificationDateRECD.GetHashCode();
                hashCode = (hashCode * 397) ^ ModificationDateREUG.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)RECDMeasurementSetup;
                hashCode = (hashCode * 397) ^ (Correction?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ REAGModificationDate.GetHashCode();
                // This ternary behaves the same as the ?. and ?? 0 form on the other lines.
                hashCode = (hashCode * 397) ^ (RECDMeasurementAcousticsConfiguration != null ? RECDMeasurementAcousticsConfiguration.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (VerifitMeasuredRECD?.GetHashCode() ?? 0);
                return hashCode;
            }
        }
    }
}
