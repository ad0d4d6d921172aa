using Syrora.MpHal.HearingInstrumentContracts;
using System;

namespace Syrora.MpHal.ProdRegsTransformationEngine.ProductRegistry
{
    /// <summary>
    /// Represent a <see cref="Program"/> as immutable key based on <see cref="Program.ProgramSlot"/> and
    /// <see cref="Program.ProgramTemplate"/>.
    /// </summary>
    internal struct ProgramKey : IEquatable<ProgramKey>
    {
        /// <summary>
        /// Default value of the struct: both fields are null. It cannot be built through the
        /// constructors, which reject blank strings.
        /// </summary>
        internal static ProgramKey GeneralKey;

        private readonly string programSlot;
        private readonly string programTemplate;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgramKey"></see> struct.
        /// </summary>
        /// <param name="program">
        /// A source <see cref="Program"/> used to initiate the <see cref="ProgramSlot"/> and <see cref="ProgramTemplate"></see>.
        /// </param>
        internal ProgramKey(Program program)
            : this(program.ProgramSlot, program.ProgramTemplate)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ProgramKey"></see> struct.
        /// </summary>
        /// <param name="programSlot">The program's slot</param>
        /// <param name="programTemplate">The program's template</param>
        internal ProgramKey(string programSlot, string programTemplate)
        {
            // Blank and whitespace-only values are rejected as well as null, so every key except
            // GeneralKey has a usable slot and template.
            if (string.IsNullOrWhiteSpace(programSlot))
            {
                throw new ArgumentNullException(nameof(programSlot));
            }
            if (string.IsNullOrWhiteSpace(programTemplate))
            {
                throw new ArgumentNullException(nameof(programTemplate));
            }

            this.programSlot = programSlot;
            this.programTemplate = programTemplate;
        }
        /// <summary>
        /// Gets the <see cref="Program"/> slot value used by this key.
        /// </summary>
        /// <value>A <see cref="string"/></value>
        internal string ProgramSlot => this.programSlot;


        /// <summary>
        /// Gets the <see cref="Program"/> template value used by this key
        /// </summary>
        /// <value>A <see cref="string"/></value>
        internal string ProgramTemplate => this.programTemplate;

        /// <summary>
        /// Ordinal string comparison; two GeneralKey values are equal because their null fields
        /// compare equal.
        /// </summary>
        public bool Equals(ProgramKey other) => this.programSlot == other.programSlot && this.programTemplate == other.programTemplate;

        public override bool Equals(object obj)
        {
            return obj is ProgramKey other && this.Equals(other);
        }

        /// <summary>
        /// Returns 0 for GeneralKey, which avoids calling GetHashCode on null fields. Only the
        /// template is tested, because the constructors set both fields or neither.
        /// </summary>
        public override int GetHashCode()
        {
            if (programTemplate == null)
            {
                return 0;
            }

            // XOR gives the same hash when slot and template are swapped; Equals still tells such
            // keys apart.
            return this.programSlot.GetHashCode() ^ this.programTemplate.GetHashCode();
        }

        public static bool operator ==(ProgramKey left, ProgramKey right) => left.Equals(right);

        public static bool operator !=(ProgramKey left, ProgramKey right) => !(left == right);
    }
}
