using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;

namespace Galmeria.Phoenix.GenieViews.ClientAudiogram
{
    /// <summary>
    /// The audiogram types this screen offers: AC, BC and UCL, the curves its view model loads and saves (the
    /// names were L, R and Aided, which 174's AudiogramType does not hold; its readers read Ac, Bc and Ucl).
    /// </summary>
    public class AudiogramSource : AudiogramSourceBase
    {
        public override IEnumerable<AudiogramType> AudiogramTypes
        {
            get
            {
                yield return AudiogramType.Ac;
                yield return AudiogramType.Bc;
                yield return AudiogramType.Ucl;
            }
        }

        /// <summary>
        /// Used by the base class to create copies of the same concrete type.
        /// </summary>
        protected override AudiogramSourceBase CreateAudiogramSource(bool doNotRaiseEvents)
        {
            return new AudiogramSource(doNotRaiseEvents);
        }

        public AudiogramSource(bool doNotRaiseEvents = false) : base(doNotRaiseEvents) { }
    }
}
