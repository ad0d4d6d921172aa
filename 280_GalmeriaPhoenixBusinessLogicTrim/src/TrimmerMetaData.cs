/*
 * A serializable data contract that bundles a TrimmerLocator with a string value and an array of
 * doubles, all three exposed as DataMembers.
 */
using System;
using System.Runtime.Serialization;
// using AN.ProductConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    [DataContract]
    public class TrimmerMetaData
    {
        [DataMember]
        public TrimmerLocator Locator { get; set; }

        [DataMember]
        public string PossibleValue { get; set; }

        [DataMember]
        public Double[] Metadata { get; set; }
    }
}
