using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// The adaptation manager's program unit: the gain change of one adaptation step, computed from the program's end-step
    /// gain. At the fit the current step change is the prescribed one.
    /// </summary>
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeAdaptationManager : IPrescribeUnit
    {
        private readonly IPrescribeUnit prescribeEndStepGain;
        private readonly IAdaptationManager adaptationManager;

        [ImportingConstructor]
        public PrescribeAdaptationManager([Instance("EndStepGain")] IPrescribeUnit prescribeEndStepGain, IAdaptationManager adaptationManager)
        {
            this.prescribeEndStepGain = prescribeEndStepGain;
            this.adaptationManager = adaptationManager;
        }

        public string ProdRegsUnitName => "AdaptationManager";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var stepChange = adaptationManager.CalculateStepChange(prescribeContext.GetOrPrescribe(prescribeEndStepGain), prescribeContext);
            return new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {
                ["PrescribedStepChange", false] = stepChange,
                ["CurrentStepChange", false] = stepChange.Copy(),
            }.ToProdRegsUnit();
        }
    }
}
