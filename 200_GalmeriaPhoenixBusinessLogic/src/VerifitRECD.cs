/*
 * Holds one RECD record of Verifit data: its source, earpiece and type as strings, plus a
 * spectrum, serialized in the member order given by the DataMember attributes. It offers a copy
 * and value equality over all four members, with a hash code built from the same members so that
 * equal records hash alike.
 */
using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    public class VerifitRECD : IEquatable<VerifitRECD>
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2")]
        public string Source { get; set; }

        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "20.2")]
        public string Earpiece { get; set; }

        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom = "20.2")]
        public string RecdType { get; set; }

        [DataMember(Order = 40)]
        [DataDictionary(ValidFrom = "22.1")]
        public Spectrum Spectrum { get; set; }

        /// <summary>
        /// String members are shared, which is harmless because strings are immutable; the spectrum
        /// goes through its own Copy, and a null spectrum stays null.
        /// </summary>
        public VerifitRECD Copy()
        {
            var result = new VerifitRECD
            {
                Source = Source,
                Earpiece = Earpiece,
                RecdType = RecdType,
                Spectrum = Spectrum?.Copy()
            };

            return result;
        }

        public bool Equals(VerifitRECD other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // String.Equals is ordinal and treats two nulls as equal; Object.Equals also matches
            // two null spectra, and otherwise defers to the spectrum's Equals.
            if (String.Equals(Source, other.Source) &&
                String.Equals(Earpiece, other.Earpiece) &&
                String.Equals(RecdType, other.RecdType) &&
                Object.Equals(Spectrum, other.Spectrum))
            {
                return true;
            }

            return false;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact type check keeps a derived instance from equaling a base one, so equality
            // stays symmetric.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((VerifitRECD)obj);
        }

        public override int GetHashCode()
        {
            // Each null member counts as 0.
            return (((((Source is not null ? Source.GetHashCode() : 0) * 397) ^
                       (Earpiece is not null ? Earpiece.GetHashCode() : 0)) * 397) ^
                    (RecdType is not null ? RecdType.GetHashCode() : 0)) * 397 ^
                   (Spectrum is not null ? Spectrum.GetHashCode() : 0);
        }
    }
}
