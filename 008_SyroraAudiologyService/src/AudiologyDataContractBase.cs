using Galmeria.Phoenix;

namespace Syrora.AudiologyService
{
    public abstract class AudiologyDataContractBase<T> : IDeepCopy
    {
        /// <summary>
        /// Unique identifier for the data holder
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Each derived record returns its own type here, so callers get a typed copy without
        /// casting.
        /// </summary>
        public abstract T Copy();

        /// <summary>
        /// Explicit implementation routes the untyped interface call to the typed Copy, so both
        /// paths produce the same copy.
        /// </summary>
        object IDeepCopy.Copy()
        {
            return Copy();
        }
    }
}
