/*
 * Session data contract pairing a rationale name with its selectability state.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
// using Phoenix.Core;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataDictionary(DataSensitivity = Sensitivity.NonPii, Type = "Data", Service = "Godzilla")]
    [SessionDataContract]
    [DataContract]
    public class Rationale
    {
        [DataMember]
        [DataDictionary(ValidFrom = "23.2")]
        public string Name { get; set; }

        [DataMember]
        [DataDictionary(ValidFrom = "23.2")]
        public IsSelectable IsSelectable { get; set; }

        /// <summary>
        /// IsSelectable is duplicated through its own Copy rather than shared, so changing
        /// selectability on the copy leaves the source untouched. A null IsSelectable stays null.
        /// </summary>
        public Rationale Copy()
        {
            return new Rationale
            {
                Name = this.Name, IsSelectable = this.IsSelectable?.Copy()
            };
        }
    }
}
