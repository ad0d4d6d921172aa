/*
 * A spectrum that carries an array of phases alongside its frequencies and values. Both
 * constructors start with empty phases. The spectrum-based constructor takes over the source's
 * frequency and value arrays by reference rather than copying them. Equality adds a phase check to
 * the base check: null and empty phases count as the same, and elements are compared with
 * DoubleComparer(3).
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Galmeria.Phoenix;
using Galmeria.Phoenix.DataDictionary;
using SpectrumType = Galmeria.Phoenix.Spectrum;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(DataSensitivity = Sensitivity.PURE, Type = "Data", Service = "Godzilla")]
    public class PhaseSpectrum : SpectrumType
    {
        [DataDictionary(ValidFrom="20.2")]
        [DataMember(Order = 10)]
        public double[] Phases { get; set; }

        /// <summary>
        /// Default constructor (needed for serialization/deserialization).
        /// </summary>
        public PhaseSpectrum()
        {
            Frequencies = Array.Empty<double>();
            Values = Array.Empty<double>();
            Phases = Array.Empty<double>();
        }

        /// <summary>
        /// Constructor with spectrum instance to copy.
        /// </summary>
        public PhaseSpectrum(SpectrumType spectrum)
        {
            // The arrays are assigned, not copied, so later changes to the source's arrays show
            // through here.
            Frequencies = spectrum.Frequencies;
            Values = spectrum.Values;
            Phases = Array.Empty<double>();
        }

        ///<inheritdoc/>
        public override bool Equals(Object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }

            var otherSpectrum = (PhaseSpectrum)obj;
            var doubleComparer = new DoubleComparer(3);

            // On both sides, null or empty counts as having no phases; if only one side has
            // phases, the spectra differ.
            var areNotNullPhases = Phases.IsNullOrEmpty();
            var otherAreNotNullPhases = otherSpectrum.Phases == null || otherSpectrum.Phases.Length == 0;

            if ((otherAreNotNullPhases && !areNotNullPhases)
                || (!otherAreNotNullPhases && areNotNullPhases))
            {
                return false;
            }

            // Past the check above, either both sides have phases or neither does, so a null on
            // either side means neither has any and they count as equal.
            if (otherSpectrum.Phases == null || Phases == null)
            {
                return true;
            }

            // Lengths are checked first so that arrays of different sizes are rejected without
            // comparing their elements.
            if (otherSpectrum.Phases.Length != Phases.Length)
            {
                return false;
            }

            if (!otherSpectrum.Phases.SequenceEqual(Phases, doubleComparer))
            {
                return false;
            }

            return true;
        }

        ///<inheritdoc/>
        public override int GetHashCode()
        {
            // The base hash uses only the lengths, so equal spectra hash alike.
            return base.GetHashCode();
        }
    }
}
