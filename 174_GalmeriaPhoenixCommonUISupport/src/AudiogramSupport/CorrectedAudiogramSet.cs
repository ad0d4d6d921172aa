/*
 * Keeps one corrected audiogram for each of the four corrected types and hands them out through an
 * indexer. All four are created empty in the constructor and are never replaced, so callers change
 * them in place through the returned references.
 */
using System;
using System.Globalization;

namespace Galmeria.Phoenix.CommonUI.Support.AudiogramSupport
{
    public class CorrectedAudiogramSet
    {
        private readonly Audiogram ac;
        private readonly Audiogram bc;
        private readonly Audiogram ucl;
        private readonly Audiogram inSitu;

        /// <summary>
        ///     Initializes a new instance of the <see cref="CorrectedAudiogramSet" /> class.
        /// </summary>
        public CorrectedAudiogramSet()
        {
            // The fields are readonly and set only here, so the indexer returns the same instance
            // on every call.
            this.ac = new Audiogram();
            this.bc = new Audiogram();
            this.ucl = new Audiogram();
            this.inSitu = new Audiogram();
        }

        /// <summary>
        ///     Gets the audiogram of the given <see cref="CorrectedAudiogramType"/>.
        /// </summary>
        /// <value>The <see cref="CorrectedAudiogramType"/>.</value>
        public Audiogram this[CorrectedAudiogramType type]
        {
            get
            {
                // Each named corrected type maps to exactly one field.
                switch (type)
                {
                    case CorrectedAudiogramType.AcCorrected:
                        return this.ac;
                    case CorrectedAudiogramType.BcCorrected:
                        return this.bc;
                    case CorrectedAudiogramType.UclCorrected:
                        return this.ucl;
                    case CorrectedAudiogramType.InSituCorrected:
                        return this.inSitu;
                    // Reached only for values outside the four named cases, such as an integer
                    // cast to the enum; the exception names the parameter "type".
                    default: 
                        throw new ArgumentOutOfRangeException("type", string.Format(CultureInfo.InvariantCulture, "Audiogram type must be either 'AcCorrected', 'BcCorrected' or 'UclCorrected'"));
                }
            }
        }
    }
}
