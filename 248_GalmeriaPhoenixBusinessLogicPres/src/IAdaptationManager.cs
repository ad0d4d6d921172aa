// using Galmeria.Phoenix.BusinessLogic.LegalizerEngine.Core;
// using Galmeria.Phoenix.BusinessLogic.LegalizerEngineInterface;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.Exceptions;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Takes a gain ProdRegsUnit and the prescription context; one member returns a corrected
    /// ProdRegsUnit and the other returns raw values as a jagged double array, so callers get
    /// either a whole unit or bare numbers.
    /// </summary>
    internal interface IAdaptationManager
    {
        ProdRegsUnit CorrectGainWithAMStep(ProdRegsUnit gainUnit, IPrescribeContext prescribeContext);
        double[][] CalculateStepChange(ProdRegsUnit gainUnit, IPrescribeContext prescribeContext);
    }
}
