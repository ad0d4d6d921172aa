using System.Linq;
using System.Runtime.Serialization;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
    /// <summary>
    /// The program manager's cached data of a session: the active program slot, the per-side program
    /// configuration and the available programs (what <see cref="IProgramManagerCacheDataAccessor"/> keeps).
    /// </summary>
    [DataContract]
    [SessionDataContract]
    internal class ProgramManagerData : GenericCacheData
    {
        [DataMember(Order = 10)]
        public ProgramSlot? ActiveProgram { get; set; }

        [DataMember(Order = 20)]
        public Sideable<InstrumentPrograms> CurrentConfiguration { get; set; }

        [DataMember(Order = 30)]
        public ProgramConfig[] AvailablePrograms { get; set; }

        public void Clear()
        {
            ActiveProgram = null;
            CurrentConfiguration = null;
            AvailablePrograms = null;
        }

        public override GenericCacheData Copy()
        {
            return new ProgramManagerData
            {
                ActiveProgram = ActiveProgram,
                CurrentConfiguration = CurrentConfiguration,
                AvailablePrograms = AvailablePrograms?.ToArray(),
            };
        }
    }
}
