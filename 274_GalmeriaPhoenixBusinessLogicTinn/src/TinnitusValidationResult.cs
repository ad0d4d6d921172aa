/*
 * Holds a serializable result of tinnitus validation: whether to represcribe, plus five per-side
 * change flags that SomethingChanged folds into one answer.
 */
using System.Linq;
using System.Runtime.Serialization;

using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine
{
    [DataContract]
    public class TinnitusValidationResult
    {
        [DataMember]
        public bool ShouldReprescribe { get; set; }

        /// <summary>
        /// Not a DataMember, so it is worked out from the five flags each time rather than
        /// serialized; it is true once any value from any flag is true.
        /// </summary>
        public bool SomethingChanged => ShapingLevelChanged.AsEnumerable().Any(s => s)
            || VCRangeChanged.AsEnumerable().Any(s => s)
            || MicrophoneInputChanged.AsEnumerable().Any(s => s)
            || NoiseTypeChanged.AsEnumerable().Any(s => s)
            || SignalModulationChanged.AsEnumerable().Any(s => s);

        [DataMember]
        public Sideable<bool> ShapingLevelChanged { get; set; } = new Sideable<bool>();

        [DataMember]
        public Sideable<bool> VCRangeChanged { get; set; } = new Sideable<bool>();

        [DataMember]
        public Sideable<bool> MicrophoneInputChanged { get; set; } = new Sideable<bool>();

        [DataMember]
        public Sideable<bool> NoiseTypeChanged { get; set; } = new Sideable<bool>();

        [DataMember]
        public Sideable<bool> SignalModulationChanged { get; set; } = new Sideable<bool>();
    }
}
