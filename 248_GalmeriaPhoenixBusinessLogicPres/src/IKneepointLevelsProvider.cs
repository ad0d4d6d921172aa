// using Phoenix.ApplicationService.LoggingServiceInterface;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.EngineCore;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Variabilities;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Derives kneepoint levels as a jagged double array from a gain ProdRegsUnit and the context,
    /// so gain has to be prescribed first.
    /// </summary>
    internal interface IKneepointLevelsProvider
    {
        double[][] GetKPLevels(IPrescribeContext prescribeContext, ProdRegsUnit gainUnit);
    }
}
