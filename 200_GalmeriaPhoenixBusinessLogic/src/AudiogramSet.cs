/*
 * AudiogramSet groups the air-conduction, bone-conduction and uncomfortable-loudness audiograms
 * and deep copies them as a unit, both through its own typed Copy and through IDeepCopy.
 */
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Audiogram set
    /// </summary>
    [DataContract, SessionDataContract]
    [DataDictionaryAttribute(Type = "Data", DataSensitivity = Sensitivity.ContainsPatientData, Service = "Godzilla")]
    public class AudiogramSet : IDeepCopy
    {
        /// <summary>
        /// Air conductance audiogram
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public Audiogram ACAudiogram { get; set; }

        /// <summary>
        /// Bone conductance audiogram
        /// </summary>
        [DataMember(Order = 20)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public Audiogram BCAudiogram { get; set; }

        /// <summary>
        /// Uncomfortable loudness audiogram
        /// </summary>
        [DataMember(Order = 30)]
        [DataDictionaryAttribute(ValidFrom = "20.2")]
        public Audiogram UCLAudiogram { get; set; }

        /// <summary>
        ///  Make a deep copy of the object
        /// </summary>
        public AudiogramSet Copy()
        {
            // Each audiogram is cloned with Audiogram.Copy, so the new set shares no arrays with
            // this one; absent audiograms stay null.
            return new AudiogramSet
            {
                ACAudiogram = (ACAudiogram == null) ? null : ACAudiogram.Copy(),
                BCAudiogram = (BCAudiogram == null) ? null : BCAudiogram.Copy(),
                UCLAudiogram = (UCLAudiogram == null) ? null : UCLAudiogram.Copy()
            };
        }

        /// <summary>
        /// This explicit interface member gives code that holds only an IDeepCopy the same deep
        /// copy, typed as object, while direct callers keep the AudiogramSet-typed Copy.
        /// </summary>
        object IDeepCopy.Copy()
        {
            return Copy();
        }
    }
}
