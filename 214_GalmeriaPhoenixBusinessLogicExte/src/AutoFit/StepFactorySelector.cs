/*
 * Chooses the step factory for a REM procedure: InsertionGain gets the insertion-gain factory, and
 * any other value gets the speech-mapping factory. Both factories are injected up front, so both
 * are built whether or not they are selected.
 */
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    [Export(typeof(StepFactorySelector), IsSingleton = false)]
    internal class StepFactorySelector
    {
        private readonly IStepFactory insertionGainStepFactory;
        private readonly IStepFactory speechmappingStepFactory;

        [ImportingConstructor]
        public StepFactorySelector(
            InsertionGainStepFactory insertionGainStepFactory,
            SpeechmappingStepFactory speechmappingStepFactory)
        {
            this.insertionGainStepFactory = insertionGainStepFactory;
            this.speechmappingStepFactory = speechmappingStepFactory;
        }

        public IStepFactory Select(RemProcedure remProcedure)
        {
            // Only InsertionGain is tested, and every other procedure value takes the else branch.
            if (remProcedure == RemProcedure.InsertionGain)
            {
                return this.insertionGainStepFactory;
            }
            else
            {
                return this.speechmappingStepFactory;
            }
        }
    }
}
