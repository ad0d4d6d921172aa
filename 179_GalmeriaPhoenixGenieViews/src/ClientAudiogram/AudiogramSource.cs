using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;

namespace Galmeria.Phoenix.GenieViews.ClientAudiogram
{
    /// <summary>
    /// The audiogram types this screen offers are left, right and aided.
    /// </summary>
    public class AudiogramSource : AudiogramSourceBase
    {
        public override IEnumerable<AudiogramType> AudiogramTypes
        {
            get
            {
                yield return AudiogramType.L;
                yield return AudiogramType.R;
                yield return AudiogramType.Aided;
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
