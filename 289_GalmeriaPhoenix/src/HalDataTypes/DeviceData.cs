using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.HalDataTypes
{
    /// <summary>
    /// Represents the byte data waiting to be sent to the instrument, i.e. the data packet(s).
    /// These are like fingerprints of what is going to be sent to the instrument. FittingId is used to find the Fitting Provider in the Session Factory to serialize the instrument.
    /// </summary>
    [DataContract]
    public class DeviceData : IDeepCopy
    {
        /// <summary>
        /// The Fitting Id is used to find the Fitting Provider in the Session Factory to serialize the instrument.
        /// </summary>
        [DataMember(IsRequired = true, Order = 10)]
        public Guid FittingId { get; set; }

        /// <summary>
        /// HIPC Configuration
        /// </summary>
        [DataMember(IsRequired = true, Order = 20)]
        public HipcConfiguration HipcConfiguration { get; set; }

        /// <summary>
        /// HIID Selection Configuration
        /// </summary>
        [DataMember(IsRequired = true, Order = 30)]
        public HiidData HiidSelection { get; set; }

        /// <summary>
        /// Product Regulation settings
        /// </summary>
        [DataMember(IsRequired = true, Order = 40)]
        public ProdRegs ProdRegs { get; set; }

        /// <summary>
        /// Serialized business data
        /// </summary>
        [DataMember(IsRequired = true, Order = 50)]
        public IEnumerable<byte> BusinessData { get; set; }

        /// <summary>
        /// End-user settings by service
        /// </summary>
        [DataMember(IsRequired = false, Order = 60)]
        public DictionaryProperty EndUserSettings { get; set; }

        /// <summary>
        /// Nested objects are copied. BusinessData is a lazy Select over the same source, so it is
        /// evaluated when enumerated and changes to the source show through.
        /// </summary>
        public DeviceData Copy()
        {
            return new DeviceData
            {
                FittingId = FittingId,
                HipcConfiguration = HipcConfiguration?.Copy(),
                HiidSelection = HiidSelection?.Copy(),
                ProdRegs = ProdRegs?.Copy(),
                BusinessData = BusinessData?.Select(x => x),
                EndUserSettings = (DictionaryProperty)EndUserSettings?.Copy(),
            };
        }

        /// <summary>
        /// The explicit interface member returns the same copy as the typed Copy.
        /// </summary>
        object IDeepCopy.Copy()
        {
            return Copy();
        }
    }
}
