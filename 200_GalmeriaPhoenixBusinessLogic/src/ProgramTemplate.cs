/*
 * Session data contract naming a program template and flagging whether it is a shadow, tagged
 * non-PII and valid from 23.2.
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
    public class ProgramTemplate
    {
        [DataMember]
        [DataDictionary(ValidFrom = "23.2")]
        public string Name { get; set; }
        [DataMember]
        [DataDictionary(ValidFrom = "23.2")]
        public bool IsShadow { get; set; }

        /// <summary>
        /// Both members are a string and a bool, so this member-wise copy shares no mutable state
        /// with the source.
        /// </summary>
        public ProgramTemplate Copy()
        {
            return new ProgramTemplate
            {
                Name = this.Name, IsShadow = this.IsShadow
            };
        }
    }
}
