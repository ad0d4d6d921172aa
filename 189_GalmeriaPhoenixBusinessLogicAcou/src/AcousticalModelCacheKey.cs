using System;
using System.Linq;
using Syrora.AudiologyService;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    /// <summary>
    /// This key is used to differentiate the cache entries. 
    /// </summary>
    internal class AcousticalModelCacheKey : IEquatable<AcousticalModelCacheKey>
    {
        /// <summary>
        /// Unfortunately SimulationEnvironment contains some properties (such as CircuitType and StreamId)
        /// that we don't want to consider when caching acoustical models.  
        /// </summary>
        public SimulationEnvironment SimulationEnvironment { get; }
        public double[] ModelFrequencies { get; }

        /// <summary>
        /// The result of PatientData.AgeInMonths.  Note that the HL7 package sets Patient.AgeInMonths to -1
        /// to indicate that it's undefined and that the age shall instead be derived from Patient.DateOfBirth.
        /// </summary>
        public Int32 AgeInMonths { get; }

        public GenderId Gender { get; }

        public RealEarData RealEarData { get; }

        internal AcousticalModelCacheKey(SimulationEnvironment env, ClinicalPatientData patient, Double[] modelFrequencies)
        {
            // The array is stored as passed, so it must not be changed while the key is in a
            // cache.
            this.ModelFrequencies = modelFrequencies;
            this.Gender = patient.Gender;
            // Only the real-ear data for the environment's side goes into the key, so the other
            // ear's measurements never affect matching.
            this.RealEarData = patient.RealEarData?.Value(env.Side.Value)?.Copy();
            this.AgeInMonths = patient.AgeInMonths;
            this.SimulationEnvironment = env.Copy();
        }

        public Boolean Equals(AcousticalModelCacheKey other)
        {
            return other != null
                   && Object.Equals(this.SimulationEnvironment, other.SimulationEnvironment)
                   && (this.ModelFrequencies == null ? other.ModelFrequencies == null : other.ModelFrequencies != null && this.ModelFrequencies.SequenceEqual(other.ModelFrequencies))
                   && this.AgeInMonths == other.AgeInMonths
                   && this.Gender == other.Gender
                   && Object.Equals(this.RealEarData, other.RealEarData);
        }

        public override Boolean Equals(Object obj) => this.Equals(obj as AcousticalModelCacheKey);

        public override Int32 GetHashCode()
        {
            // Only the frequency count is hashed, not the values. Keys that are equal under
            // SequenceEqual always have the same length, so the hash stays consistent with Equals.
            return unchecked(
                ((((1911162602 * -1521134295 + this.SimulationEnvironment.GetHashCode()) * -1521134295
                + (this.ModelFrequencies?.Length ?? 0).GetHashCode()) * -1521134295
                + this.AgeInMonths.GetHashCode()) * -1521134295
                + this.Gender.GetHashCode()) * -1521134295
                + (this.RealEarData?.GetHashCode() ?? 0));
        }
    }
}
