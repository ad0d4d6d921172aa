/*
 * Data contract that carries one session's id, module id, creation date, description,
 * remote-control summary and selected instruments over WCF. Every property is a DataMember, so all
 * of them are serialized.
 */
using System;
using System.Runtime.Serialization;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    [DataContract]
    public class OfficeSessionSummary
    {
        [DataMember]
        public OfficeSessionId SessionId { get; set; }

        [DataMember]
        public Int32 ModuleId { get; set; }

        [DataMember]
        public DateTime CreationDate { get; set; }

        [DataMember]
        public String Description { get; set; }

        [DataMember]
        public OfficeDeviceSummary RemoteControlSummary { get; set; }

        [DataMember]
        public Sideable<OfficeDeviceSummary> SelectedInstruments { get; set; }
    }
}
