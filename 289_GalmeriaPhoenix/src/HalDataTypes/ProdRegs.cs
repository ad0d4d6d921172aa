using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HalDataTypes
{
    /// <summary>
    /// Product Regulation settings
    /// </summary>
    [DataContract]
    public class ProdRegs
    {
        /// <summary>
        /// The Product Regulation database version.
        /// </summary>
        [DataMember]
        public string Version { get; set; }

        /// <summary>
        /// Product Regulation units
        /// </summary>
        [DataMember]
        public IEnumerable<Unit> Units { get; set; }

        /// <summary>
        /// Product Regulation programs
        /// </summary>
        [DataMember]
        public IEnumerable<Program> Programs { get; set; }

        /// <summary>
        /// Units and Programs are copied into new lists, so the copy holds its own copies of
        /// the elements.
        /// </summary>
        public ProdRegs Copy()
        {
            return new ProdRegs
            {
                Version = Version,
                Units = Units?.Select(x => x.Copy()).ToList(),
                Programs = Programs?.Select(x => x.Copy()).ToList(),
            };
        }
    }
}
