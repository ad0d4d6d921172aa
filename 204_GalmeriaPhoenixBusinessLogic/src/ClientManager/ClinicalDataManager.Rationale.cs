using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.ClientManager
{
    public partial class ClinicalDataManager
    {
        /// <summary>
        /// True when the session has fitted instruments and every program of them is prescribed
        /// with a DSL rationale.
        /// </summary>
        private static bool HasOnlyDslRationale(SessionData session)
        {
            var rationales = session.InstrumentSelection?.AsEnumerable()
                .SelectMany(selection => selection?.Programs?.ProgramSetups ?? new ProgramSetup[0])
                .Select(setup => setup.RationaleName)
                .ToArray();
            return rationales != null && rationales.Length > 0
                && rationales.All(rationale => rationale == "FVM.FittingRationale.DSL50aAdult" || rationale == "FVM.FittingRationale.DSL50aPaed");
        }
    }
}
