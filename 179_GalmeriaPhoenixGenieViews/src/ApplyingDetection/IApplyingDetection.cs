/*
 * Declares one operation that applies detected instruments, given as a Sideable of InstrumentKey.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.GenieViews.ApplyingDetection
{
    public interface IApplyingDetection
    {
        void ApplyDetectedInstruments(Sideable<InstrumentKey> instrumentFromDetection);

    }
}
