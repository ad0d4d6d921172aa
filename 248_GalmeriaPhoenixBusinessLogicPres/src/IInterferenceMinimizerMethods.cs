/*
 * Two interference minimization operations on a Target for one instrument within a prescription
 * context. The general one also takes a speech Target, an array of minimum values and a flag named
 * assertMinimumGain. The ByClosingLFBands variant needs only the target, instrument and context.
 * Both return void and act only through the objects passed in.
 */
using Syrora.AudiologyService;
using Syrora.MpConfig;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Audiograms;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Constants;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Extensions;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.Exceptions;
// using Galmeria.Phoenix.BusinessLogic.LegalizerEngineInterface;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Variabilities;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    public interface IInterferenceMinimizerMethods
    {
        void MinimizeInterference(Target target, Target speechTarget, InstrumentSelectionData instrumentData, IPrescribeContext prescribeContext, double[] minimumValues, bool assertMinimumGain);
        void MinimizeInterferenceByClosingLFBands(Target target, InstrumentSelectionData instrumentData, IPrescribeContext prescribeContext);
    }
}
