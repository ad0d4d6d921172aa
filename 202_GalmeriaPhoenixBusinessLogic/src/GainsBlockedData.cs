namespace Galmeria.Phoenix.BusinessLogic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using Galmeria.Phoenix.DataDictionary;

    /// <summary>
    /// The gains blocked data.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.None, Service = "Godzilla")]
    // ReSharper disable once InconsistentNaming
    public class GainsBlockedData : IDeepCopy
    {
        /// <summary>
        /// Gets or sets the gains blocked per program.
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public ProgramGainsBlocked[] ProgramGainsBlocked { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GainsBlockedData"/> class.
        /// </summary>
        public GainsBlockedData()
        {
            // Fills one entry per ProgramSlot value, so a newly constructed instance has an entry
            // for every program.
            Initialize();
        }

        /// <summary>
        /// Reset the gains blocked per program.
        /// </summary>
        /// <param name="program">
        /// The program.
        /// </param>
        /// <param name="delta">
        /// The delta.
        /// </param>
        /// <param name="frequencies">
        /// The frequencies.
        /// </param>
        public void Reset(ProgramSlot? program, double[][] delta, double[] frequencies)
        {
            // Single throws when no entry or more than one entry matches program.
            ProgramGainsBlocked.Single(p => p.Program == program).Reset(delta, frequencies);
        }

        /// <summary>
        /// The reset.
        /// </summary>
        /// <param name="program">
        /// The program.
        /// </param>
        /// <param name="band">
        /// The band.
        /// </param>
        /// <param name="frequencyIndex">
        /// The frequency index.
        /// </param>
        public void Reset(ProgramSlot? program, int band, int frequencyIndex)
        {
            var gainsBlocked = ProgramGainsBlocked.Single(p => p.Program == program).GainsBlocked;
            // An entry whose gains were never set has no array, so resetting it does nothing.
            if (gainsBlocked == null)
            {
                return;
            }

            // Writes into the stored array in place; a band or index outside its bounds throws
            // IndexOutOfRangeException.
            gainsBlocked[band][frequencyIndex] = 0;
        }

        /// <summary>
        /// Reset all the gains blocked of the program.
        /// </summary>
        /// <param name="program">
        /// The program.
        /// </param>
        public void ResetAll(ProgramSlot? program)
        {
            // SingleOrDefault with ?. makes a missing program a no-op rather than an exception,
            // unlike the other lookups; a duplicate entry still throws.
            var gainsBlocked = ProgramGainsBlocked.SingleOrDefault(p => p.Program == program)?.GainsBlocked;
            if (gainsBlocked == null)
            {
                return;
            }

            for (var band = 0; band < gainsBlocked.Length; band++)
            {
                // Each band row is walked to its own length, so rows of different lengths are all
                // cleared.
                for (int frequency = 0; frequency < gainsBlocked[band].Length; frequency++)
                {
                    gainsBlocked[band][frequency] = 0;
                }
            }
        }

        /// <summary>
        /// The get gains blocked.
        /// </summary>
        /// <param name="program">
        /// The program.
        /// </param>
        /// <param name="band">
        /// The band.
        /// </param>
        /// <param name="frequency">
        /// The frequency.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        public double GetGainsBlocked(ProgramSlot? program, int band, int frequency)
        {
            var gainsBlocked = ProgramGainsBlocked.Single(p => p.Program == program).GainsBlocked;
            if (gainsBlocked == null)
            {
                // A missing array reads as 0.0, the same value a reset leaves behind.
                return 0.0;
            }

            return gainsBlocked[band][frequency];
        }

        /// <summary>
        /// The get gains blocked.
        /// </summary>
        /// <param name="program">
        /// The program.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        public double[][] GetGainsBlocked(ProgramSlot? program)
        {
            // Returns the stored array itself, possibly null; changes made through it change this
            // entry.
            return ProgramGainsBlocked.Single(p => p.Program == program).GainsBlocked;
        }

        /// <summary>
        /// Set the gains blocked.
        /// </summary>
        /// <param name="gains">
        /// The gains.
        /// </param>
        /// <param name="frequencies">
        /// The frequencies.
        /// </param>
        /// <param name="program">
        /// The program.
        /// </param>
        /// <exception cref="ArgumentException">
        /// Gain passed as parameter are not the same as the given frequencies.
        /// </exception>
        public void SetGainsBlocked(double[][] gains, double[] frequencies, ProgramSlot? program)
        {
            // A null program is ignored without error.
            if (program == null)
            {
                return;
            }

            // Only the first band row is checked against frequencies; an empty gains array throws
            // IndexOutOfRangeException here.
            if (gains[0].Length != frequencies.Length)
            {
                throw new ArgumentException("Gain passed as parameter are not the same as the given frequencies.", nameof(gains));
            }

            var gainsBlocked = ProgramGainsBlocked.Single(p => p.Program == program);
            // Both arrays are stored by reference, not copied.
            gainsBlocked.GainsBlocked = gains;
            gainsBlocked.Frequencies = frequencies;
        }

        /// <summary>
        /// The add program.
        /// </summary>
        /// <param name="program">
        /// The program.
        /// </param>
        public void AddProgram(ProgramSlot program)
        {
            // Skipping a program already present keeps every lookup at exactly one match.
            if (ProgramGainsBlocked.Any(p => p.Program == program))
            {
                return;
            }

            // Arrays cannot grow, so the entry goes into a new array that replaces the property; a
            // reference to the old array does not see it.
            ProgramGainsBlocked = new List<ProgramGainsBlocked>(ProgramGainsBlocked) { new ProgramGainsBlocked().Initialize(program) }.ToArray();
        }

        /// <summary>
        /// The has gains blocked for program.
        /// </summary>
        /// <param name="program">
        /// The program.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public bool HasGainsBlockedForProgram(ProgramSlot program)
        {
            // True when an entry exists, even if its gains are null or all zero.
            return ProgramGainsBlocked.Any(p => p.Program == program);
        }

        /// <summary>
        /// The copy.
        /// </summary>
        /// <returns>
        /// The <see cref="GainsBlockedData"/>.
        /// </returns>
        public GainsBlockedData Copy()
        {
            // The constructor first builds default entries, which the initializer then replaces
            // with one copy per existing entry, keeping their order.
            return new GainsBlockedData { ProgramGainsBlocked = ProgramGainsBlocked.Select(p => p.Copy()).ToArray() };
        }

        /// <summary>
        /// The copy.
        /// </summary>
        /// <returns>
        /// The <see cref="object"/>.
        /// </returns>
        object IDeepCopy.Copy()
        {
            return Copy();
        }

        /// <summary>
        /// Initialize the gains blocked per program.
        /// </summary>
        private void Initialize()
        {
            var allProgramValues = typeof(ProgramSlot).GetEnumValues().Cast<ProgramSlot>().Distinct();
            ProgramGainsBlocked = allProgramValues.Select(value => new ProgramGainsBlocked().Initialize(value)).ToArray();
        }
    }
}
