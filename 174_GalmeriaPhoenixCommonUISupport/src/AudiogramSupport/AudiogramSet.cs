using System;
using System.Globalization;

namespace Galmeria.Phoenix.CommonUI.Support.AudiogramSupport
{
    /// <summary>
    ///     A set of audiograms, one for each <see cref="AudiogramType" />.
    /// </summary>
    public class AudiogramSet
    {
        /// <summary>
        /// Each audiogram is created once in the constructor and never replaced, so callers can
        /// keep a reference from the indexer and still see later edits.
        /// </summary>
        private readonly Audiogram ac;
        private readonly Audiogram bc;
        private readonly Audiogram ucl;
        private readonly Audiogram inSitu;

        /// <summary>
        ///     Initializes a new instance of the <see cref="AudiogramSet" /> class.
        /// </summary>
        public AudiogramSet()
        {
            this.ac = new Audiogram();
            this.bc = new Audiogram();
            this.ucl = new Audiogram();
            this.inSitu = new Audiogram();
        }

        /// <summary>
        ///     Gets the audiogram of the given <see cref="T:AudiogramType" />.
        /// </summary>
        /// <value>The <see cref="T:AudiogramType" />.</value>
        public Audiogram this[AudiogramType type]
        {
            get
            {
                // Only the four defined types map to an audiogram. Any other value, such as a cast
                // integer, throws instead of returning null.
                switch (type)
                {
                    case AudiogramType.Ac:
                        return this.ac;
                    case AudiogramType.Bc:
                        return this.bc;
                    case AudiogramType.Ucl:
                        return this.ucl;
                    case AudiogramType.InSitu:
                        return this.inSitu;
                    default:
                        throw new ArgumentOutOfRangeException(
                            "type",
                            string.Format(
                                CultureInfo.InvariantCulture,
                                "Audiogram type must be either 'Ac', 'Bc', 'Ucl' or 'InSitu'"));
                }
            }
        }
    }
}
