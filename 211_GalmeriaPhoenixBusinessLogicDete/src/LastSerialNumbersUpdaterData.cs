/*
 * Serializable per-session record of which port maps to which side, kept in temporary data while
 * serial numbers are pending.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    [SessionDataContract]
    public class LastSerialNumbersUpdaterData : IGenericDataObject
    {
        [DataMember(Order = 10)]
        public Dictionary<string, StrictSide> SidesToUpdate { get; set; }

        /// <summary>
        /// Copy throws if SidesToUpdate is null.
        /// </summary>
        public IGenericDataObject Copy()
        {
            return new LastSerialNumbersUpdaterData
            {
                SidesToUpdate = new Dictionary<string, StrictSide>(SidesToUpdate)
            };
        }
    }
}
