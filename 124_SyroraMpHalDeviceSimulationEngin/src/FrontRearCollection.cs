using System.Collections.Generic;
using System.Numerics;
using System.Runtime.Serialization;

// FrontRearCollection can be used to store front and rear channel data. This is typically used when data is stacked along the channel dimension.
// For example, front and rear microphone sensitivity is stored as FrontRearCollection<double[]>. To get nth values for front and rear channel, 
// one can do following:
// FrontRearCollection<double[]> microphoneSensitivityValues;
// var frontMicSensitivityAtNthFrequency = microphoneSensitivityValues.Front[n];
// var rearMicSensitivityAtNthFrequency = microphoneSensitivityValues.Rear[n];

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// Pairs front and rear channel data; enumerating yields Front, then Rear.
    /// </summary>
    [DataContract]
    public class FrontRearCollection<T> : IEnumerable<T>
    {
        [DataMember]
        public T Front { get; set; }

        [DataMember]
        public T Rear { get; set; }

        /// <summary>
        /// Front is always yielded even when null; Rear is skipped when null, so a single-channel
        /// collection enumerates one item.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            yield return this.Front;

            if (this.Rear != null)
            {
                yield return this.Rear;
            }
        }

        /// <summary>
        /// Non-generic path delegates so both enumerations give identical results.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Exchanges channels in place; with Rear null, Front becomes null afterwards.
        /// </summary>
        public void Swap()
        {
            var tmp = this.Front;
            this.Front = this.Rear;
            this.Rear = tmp;
        }
    }
}
