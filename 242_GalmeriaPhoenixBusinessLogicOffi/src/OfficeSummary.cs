/*
 * Data contract holding a single OfficeId, Launcher, which GetOfficeSummary returns.
 */
using System.Runtime.Serialization;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    [DataContract]
    public class OfficeSummary
    {
        [DataMember]
        public OfficeId Launcher { get; set; }
    }
}
