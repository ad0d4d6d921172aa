using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.HearingInstrumentContracts
{
    /// <summary>
    /// Generic device model.
    /// </summary>
    [DataContract]
    [KnownType(typeof(bool))]
    [KnownType(typeof(DateTime))]
    [KnownType(typeof(double))]
    [KnownType(typeof(int))]
    [KnownType(typeof(double[][]))]
    [KnownType(typeof(int[][]))]
    [KnownType(typeof(string))]
    [KnownType(typeof(uint))]
    [KnownType(typeof(double[]))]
    [KnownType(typeof(int[]))]
    [KnownType(typeof(string[]))]
    [KnownType(typeof(Version))]
    [KnownType(typeof(Dictionary<string, object>))]
    [KnownType(typeof(System.Collections.ObjectModel.ReadOnlyDictionary<string, object>))]
    public class DeviceData
    {
        /// <summary>
        /// Gets or sets the fitting identifier.
        /// </summary>
        [DataMember(IsRequired = true, Order = 10)]
        public Guid FittingId { get; set; }

        /// <summary>
        /// Gets or sets the Hipc configuration.
        /// </summary>
        [DataMember(IsRequired = true, Order = 20)]
        public IReadOnlyDictionary<string, object> HipcConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the Hiid selection.
        /// </summary>
        [DataMember(IsRequired = true, Order = 30)]
        public HiidData HiidSelection { get; set; }

        /// <summary>
        /// Gets or sets the product regulations to be applied.
        /// </summary>
        [DataMember(IsRequired = true, Order = 40)]
        public ProdRegs ProdRegs { get; set; }

        /// <summary>
        /// Gets or sets the business data.
        /// </summary>
        [DataMember(IsRequired = true, Order = 50)]
        public IEnumerable<byte> BusinessData { get; set; }

        /// <summary>
        /// Gets or sets the list of end user settings.
        /// </summary>
        [DataMember(IsRequired = false, Order = 60)]
        public IReadOnlyDictionary<string, object> EndUserSettings { get; set; }
    }
}
