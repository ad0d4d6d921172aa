/*
 * Contracts for named units that turn an IPrescribeContext into a ProdRegsUnit; the pediatric
 * variant adds a PrescriptionProperty, in which NonPediatric has the same underlying value as
 * Standard.
 */
using Syrora.AudiologyService;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Constants;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    public interface IPrescribeUnit
    {
        ProdRegsUnit Prescribe(IPrescribeContext prescribeContext);
        string ProdRegsUnitName { get; }
    }

    public enum PrescriptionProperty
    {
        Standard,
        Pediatric,
        // Names callers use
        NonPediatric = Standard,
    }

    public interface IPediatricPrescribeUnit : IPrescribeUnit
    {
        PrescriptionProperty PrescriptionProperty { get; }
    }
}
