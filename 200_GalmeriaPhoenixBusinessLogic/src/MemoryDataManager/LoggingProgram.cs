/*
 * A serializable record of one logged program, holding its slot, its template text and its
 * rationale name.
 */
using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.NotSensitive, Service = "Godzilla")]
    public sealed class LoggingProgram
    {
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2")]
        public ProgramSlot ProgramSlot { get; set; }

        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "20.2")]
        public string ProgramTemplate { get; set; }

        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom = "20.2")]
        public string RationaleName { get; set; }

        /// <summary>
        /// ProgramSlot is an enum and the two strings are immutable, so plain assignment yields a
        /// copy independent of this one.
        /// </summary>
        public LoggingProgram Copy()
        {
            return new LoggingProgram()
            {
                ProgramSlot = this.ProgramSlot,
                RationaleName = this.RationaleName,
                ProgramTemplate = this.ProgramTemplate
            };
        }
    }
}
