/*
 * Holds nine double-valued session figures as a serializable record, one for each pairing of
 * Simple, Moderate or Complex with Env, SpeechFull or SpeechEnv. Copy gives an independent
 * instance. Equals and GetHashCode give the class value equality over all nine fields, so records
 * with the same figures match in comparisons and in hashed collections.
 */
using System;
using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NotSensitive, Service = "Godzilla")]
    public sealed class ConversationTracking
    {
        /// <summary>
        /// Members are serialized in ascending Order, so these steps of ten fix the sequence of the
        /// fields.
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "22.2")]
        public double SimpleEnv { get; set; }

        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "22.2")]
        public double ModerateEnv { get; set; }

        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom = "22.2")]
        public double ComplexEnv { get; set; }

        [DataMember(Order = 40)]
        [DataDictionary(ValidFrom = "22.2")]
        public double SimpleSpeechFull { get; set; }

        [DataMember(Order = 50)]
        [DataDictionary(ValidFrom = "22.2")]
        public double ModerateSpeechFull { get; set; }

        [DataMember(Order = 60)]
        [DataDictionary(ValidFrom = "22.2")]
        public double ComplexSpeechFull { get; set; }

        [DataMember(Order = 70)]
        [DataDictionary(ValidFrom = "22.2")]
        public double SimpleSpeechEnv { get; set; }

        [DataMember(Order = 80)]
        [DataDictionary(ValidFrom = "22.2")]
        public double ModerateSpeechEnv { get; set; }

        [DataMember(Order = 90)]
        [DataDictionary(ValidFrom = "22.2")]
        public double ComplexSpeechEnv { get; set; }

        /// <summary>
        /// Every field is a double, so assigning each one gives a copy that shares no state with
        /// this instance.
        /// </summary>
        public ConversationTracking Copy()
        {
            return new ConversationTracking()
            {
                SimpleEnv = this.SimpleEnv,
                ModerateEnv = this.ModerateEnv,
                ComplexEnv = this.ComplexEnv,
                SimpleSpeechFull = this.SimpleSpeechFull,
                ModerateSpeechFull = this.ModerateSpeechFull,
                ComplexSpeechFull = this.ComplexSpeechFull,
                SimpleSpeechEnv = this.SimpleSpeechEnv,
                ModerateSpeechEnv = this.ModerateSpeechEnv,
                ComplexSpeechEnv = this.ComplexSpeechEnv,
            };
        }

        public override bool Equals(object obj)
        {
            // A null argument, or one of another type, becomes null here and is reported unequal.
            var other = obj as ConversationTracking;
            if (other == null)
            {
                return false;
            }

            // Because obj is typed as object, this compares references, which short-cuts comparing
            // an instance with itself.
            if (this == obj)
            {
                return true;
            }

            // double.Equals is used rather than ==, so two NaN values count as equal, which keeps
            // equality reflexive for hashing.
            return this.SimpleEnv.Equals(other.SimpleEnv) &&
                this.ModerateEnv.Equals(other.ModerateEnv) &&
                this.ComplexEnv.Equals(other.ComplexEnv) &&
                this.SimpleSpeechFull.Equals(other.SimpleSpeechFull) &&
                this.ModerateSpeechFull.Equals(other.ModerateSpeechFull) &&
                this.ComplexSpeechFull.Equals(other.ComplexSpeechFull) &&
                this.SimpleSpeechEnv.Equals(other.SimpleSpeechEnv) &&
                this.ModerateSpeechEnv.Equals(other.ModerateSpeechEnv) &&
                this.ComplexSpeechEnv.Equals(other.ComplexSpeechEnv);
        }

        public override int GetHashCode()
        {
            // Each step multiplies the running hash by 397 and XORs in the next field's hash,
            // because multiplication binds tighter than ^. This makes field order matter. Overflow
            // wraps in the default unchecked context, and fields that are equal under Equals give
            // equal hashes.
            return (((((((this.SimpleEnv.GetHashCode() * 397 ^ this.ModerateEnv.GetHashCode()) * 397 ^
                this.ComplexEnv.GetHashCode()) * 397 ^ this.SimpleSpeechFull.GetHashCode()) * 397 ^
                this.ModerateSpeechFull.GetHashCode()) * 397 ^ this.ComplexSpeechFull.GetHashCode()) * 397 ^
                this.SimpleSpeechEnv.GetHashCode()) * 397 ^ this.ModerateSpeechEnv.GetHashCode()) * 397 ^
                this.ComplexSpeechEnv.GetHashCode();
        }
    }
}
