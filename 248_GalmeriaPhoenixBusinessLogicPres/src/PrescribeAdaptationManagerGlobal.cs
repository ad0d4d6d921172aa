using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// The adaptation manager's general settings: manual adaptation over the steps 1 to 3, a week a step. The instrument
    /// starts at the first step, or at the last when the end step is prescribed.
    /// </summary>
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeAdaptationManagerGlobal : IPrescribeUnit
    {
        private const double StartStep = 1.0;
        private const double EndStep = 3.0;

        public string ProdRegsUnitName => "AdaptationManagerGlobal";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            return new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {
                ["Mode", false] = "Manual",
                ["StartStep", false] = StartStep,
                ["EndStep", false] = EndStep,
                ["CurrentStep", false] = prescribeContext.AdaptationStep == AdaptationStep.EndStep ? EndStep : StartStep,
                ["AdaptationTimePerStep", false] = 7d,
            }.ToProdRegsUnit();
        }
    }
}
