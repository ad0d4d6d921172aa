/*
 * Holds an instrument's logged usage figures as a serializable data contract and can copy itself.
 * Copy builds a new instance: the three averages are copied by value, and the three distribution
 * arrays are rebuilt element by element. Changing a copy's arrays therefore never touches the
 * source's arrays, and each point is duplicated as far as DataPoint's own Copy goes.
 */
using System.Linq;
using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
    /// <summary>
    /// The usage the instrument logged: average use and wear times and how the time was spread over
    /// programs, times of day and accessories.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NotSensitive, Service = "Godzilla")]
    public sealed class UsageLogging
    {
        /// <summary>
        /// Order sets each member's position in the serialized data, which writes members in
        /// ascending Order, here 10 through 60.
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2")]
        public double AverageProgramUsageTime { get; set; }

        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "20.2")]
        public double AverageAccessoriesUsageTime { get; set; }

        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom = "20.2")]
        public DataPoint[] ProgramUseDistribution { get; set; }

        [DataMember(Order = 40)]
        [DataDictionary(ValidFrom = "20.2")]
        public DataPoint[] TimeUseDistribution { get; set; }

        [DataMember(Order = 50)]
        [DataDictionary(ValidFrom = "20.2")]
        public DataPoint[] AccessoriesUseDistribution { get; set; }

        [DataMember(Order = 60)]
        [DataDictionary(ValidFrom = "20.2")]
        public double AverageWearTime { get; set; }

        /// <summary>
        /// A null distribution stays null in the copy rather than becoming an empty array, and each
        /// element is duplicated through its own Copy call.
        /// </summary>
        public UsageLogging Copy()
        {
            return new UsageLogging
            {
                AverageProgramUsageTime = this.AverageProgramUsageTime,
                AverageAccessoriesUsageTime = this.AverageAccessoriesUsageTime,
                ProgramUseDistribution = this.ProgramUseDistribution?.Select(p => p.Copy()).ToArray(),
                TimeUseDistribution = this.TimeUseDistribution?.Select(p => p.Copy()).ToArray(),
                AccessoriesUseDistribution = this.AccessoriesUseDistribution?.Select(p => p.Copy()).ToArray(),
                AverageWearTime = this.AverageWearTime
            };
        }
    }
}
