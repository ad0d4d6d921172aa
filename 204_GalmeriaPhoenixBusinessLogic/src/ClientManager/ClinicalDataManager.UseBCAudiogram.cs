using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.ClientManager
{
    public partial class ClinicalDataManager
    {
        /// <summary>
        /// Uses or excludes the measured BC audiogram on both sides; the fitted sides whose state
        /// flips are suggested for represcription.
        /// </summary>
        /// <param name="sessionId">The id of the used fitting session</param>
        /// <param name="use">True to use the BC audiogram, false to exclude it</param>
        public void UseBCAudiogram(string sessionId, bool use)
        {
            using var s = PerformanceSensor();

            if (!sessionStorage.Value.TryGetSessionForWrite(sessionId, out var sessionWriteTransaction))
            {
                this.Log().Error("UseBCAudiogram: invalid session {0}. call ignored", sessionId);
                return;
            }

            using (sessionWriteTransaction)
            {
                var session = sessionWriteTransaction.Session;
                var changed = clinicalDataEngine.Value.UpdateUseBcAudiogram(session, use);
                var represcriptionCase = new ReprescriptionCase(ReprescriptionCause.IsBCAudiogramExcluded, new Sideable<ProgramSlot[]>());
                foreach (var side in StrictSideHelper.Sides().Where(side => changed.Value(side) && session.InstrumentSelection?.HasSide(side) == true))
                {
                    represcriptionCase.Programs.Assign(side, ProgramSlots.AllUserPrograms);
                }

                session.IsSaved = false;
                sessionWriteTransaction.Commit();

                if (represcriptionCase.Programs.StrictSides().Any())
                {
                    OnReprescriptionSuggested(sessionId, represcriptionCase);
                }
            }
        }
    }
}
