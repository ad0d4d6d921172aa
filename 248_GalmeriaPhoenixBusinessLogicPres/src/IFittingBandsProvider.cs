// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Variabilities;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.Exceptions;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Answers band questions for one HipcConfiguration within a prescription context: two yes/no
    /// checks for specific band counts and GetFittingBands for the count itself, all three taking
    /// the same two arguments.
    /// </summary>
    public interface IFittingBandsProvider
    {
        bool Has16Bands(HipcConfiguration hipcConfiguration, IPrescribeContext prescribeContext);
        bool Has24Bands(HipcConfiguration hipcConfiguration, IPrescribeContext prescribeContext);
        int GetFittingBands(HipcConfiguration hipcConfiguration, IPrescribeContext prescribeContext);
    }
}
