/*
 * Holds the sound equalizer entries as a data contract and copies them, with the IDeepCopy method
 * returning the same typed copy.
 */
namespace Galmeria.Phoenix.BusinessLogic
{
    using System.Linq;
    using System.Runtime.Serialization;

    [DataContract]
    public class NonSharedEndUserSettings : IDeepCopy
    {
        [DataMember]
        public SoundEqualizerData[] SoundEqualizerData{ get; set; }

        public NonSharedEndUserSettings Copy()
        {
            NonSharedEndUserSettings result = new NonSharedEndUserSettings()
            {
                SoundEqualizerData = this.SoundEqualizerData?.Select(data => data?.Copy()).ToArray(),
            };

            return result;
        }

        object IDeepCopy.Copy()
        {
            return this.Copy();
        }
    }
}
