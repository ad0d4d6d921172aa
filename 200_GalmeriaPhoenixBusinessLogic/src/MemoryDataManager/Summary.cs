/*
 * A serializable summary of average program usage, volume-control usage and wearing time, with the
 * advice id lists that go with the first two averages.
 */
using System;
using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NotSensitive, Service = "Godzilla")]
    public sealed class Summary
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2")]
        public double AverageProgramUsageTime { get; set; }

        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "20.2")]
        public string[] ProgramUsageAdviceIds { get; set; }

        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom = "20.2")]
        public double AverageVolumeControlUsage { get; set; }

        [DataMember(Order = 40)]
        [DataDictionary(ValidFrom = "20.2")]
        public string[] VolumeControlUsageAdviceIds { get; set; }

        /// <summary>
        /// This member has a later ValidFrom than the others and the highest Order, so it
        /// serializes last.
        /// </summary>
        [DataMember(Order = 50)]
        [DataDictionary(ValidFrom = "24.1")]
        public double AverageWearingTime { get; set; }

        public Summary Copy()
        {
            // Clone gives new arrays, so the copy's lists can be changed apart from this one, and
            // a null array stays null. The strings inside are shared, which does no harm because
            // strings are immutable.
            return new Summary()
            {
                AverageProgramUsageTime = this.AverageProgramUsageTime,
                ProgramUsageAdviceIds = (string[])ProgramUsageAdviceIds?.Clone(),
                AverageVolumeControlUsage = this.AverageVolumeControlUsage,
                VolumeControlUsageAdviceIds = (string[])VolumeControlUsageAdviceIds?.Clone(),
                AverageWearingTime = AverageWearingTime
            };
        }
    }
}
