/*
 * Wraps one program's logged average volume-control points as a data contract; Copy rebuilds the
 * array from each point's own Copy, so the copy shares no array with the source.
 */
using System.Linq;
using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
    /// <summary>
    /// The average volume control settings the instrument logged for one program.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NotSensitive, Service = "Godzilla")]
    public sealed class VolumeControlLogging
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2")]
        public DataPoint[] AverageVolumeControlSetting { get; set; }

        /// <summary>
        /// A null array stays null, and an empty array becomes a new empty array.
        /// </summary>
        public VolumeControlLogging Copy()
        {
            return new VolumeControlLogging
            {
                AverageVolumeControlSetting = this.AverageVolumeControlSetting?.Select(p => p.Copy()).ToArray()
            };
        }
    }
}
