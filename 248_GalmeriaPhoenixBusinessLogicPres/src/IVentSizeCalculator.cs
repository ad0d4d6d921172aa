using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService;
using Syrora.MpConfig;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.EngineCore;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Audiograms;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.EarpieceDeviceDatabaseCore;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.VentDiameterCalculations;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Variabilities;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Constants;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.EarPieceDtos;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;
// using Galmeria.Phoenix.BusinessLogic.RationaleEngine.Exceptions;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.Exceptions;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Interface for vent size calculator implementations.
    /// </summary>
    internal interface IVentSizeCalculator
    {
        /// <summary>
        /// Updated by CalculateVentSize, so read it after each call.
        /// </summary>
        IReadOnlyList<string> FittingRationale { get; }

        /// <summary>
        /// Calculates the client's required vent size.
        /// </summary>
        /// <param name="softIg">The instrument's soft input gain.</param>
        /// <param name="client">The client's clinical data (necessary to determine whether Adult or Pediatric rules should be applied)</param>
        /// <param name="rationaleName">The rationale name (necessary because specific rule functions are not accessible from the calling context)</param>
        /// <param name="side">Is the instrument for the right or left ear?</param>
        /// <param name="instrumentKey">The instrument's key</param>
        /// <returns>The client's required vent size.</returns>
        double CalculateVentSize(SoftGainInfo softIg, ClinicalPatientData client, string rationaleName, StrictSide side, HipcConfiguration instrumentKey);


    }
}
