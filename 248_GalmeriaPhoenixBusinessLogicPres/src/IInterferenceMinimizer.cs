using Syrora.AudiologyService;
// using Syrora.CastingGroups.SemioCast;
using Syrora.MpConfig;
// using Phoenix.ApplicationService.LoggingServiceInterface;
// using Phoenix.BusinessLogic.BusinessLogicCore.EngineCore;
// using Phoenix.BusinessLogic.InterferenceMinimizerEngineInterface;
using System.Collections.Generic;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Audiograms;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Variabilities;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Constants;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Extensions;
// using Galmeria.Phoenix.BusinessLogic.LegalizerEngine.Core;
// using Galmeria.Phoenix.BusinessLogic.LegalizerEngineInterface;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Extensions;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;
// using Galmeria.Phoenix.BusinessLogic.RationaleEngine.Exceptions;
// using Phoenix.BusinessLogic.BusinessLogicCore.EngineCore.Audiograms;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Target;
// using Galmeria.PrescriptionEngine.PrescriptionTable.EngineHelpers.PersonGainRules;
// using ILogger = Phoenix.ApplicationService.LoggingServiceInterface.ILogger;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.Exceptions;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Records the rationale applied by the most recent MinimizeInterference call.
    /// </summary>
    public interface IInterferenceMinimizer
    {
        IReadOnlyList<string> FittingRationale { get; }

        /// <remarks>Parameters are kept for backward compatibilty.</remarks>
        void MinimizeInterference(IPrescribeContext prescribeContext, Target target, string rationaleName);
    }
}
