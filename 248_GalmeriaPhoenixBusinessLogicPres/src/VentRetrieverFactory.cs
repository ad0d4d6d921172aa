/*
 * Chooses which vent retriever turns a calculated size into a vent name. GetVentRetriever checks
 * whether the constants model holds a vent prescription tolerance for the instrument's
 * configuration. It then returns the single registered retriever whose
 * SupportsVentPrescriptionTolerance matches that answer: the model-based VentRetriever when the
 * constant exists, VentRetrieverFallback with its hardcoded matrix when it does not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(Implements = new[] {typeof(VentRetrieverFactory)}, IsSingleton = false)]
    internal class VentRetrieverFactory
    {
        private readonly IEnumerable<IVentRetriever> ventRetrievers;
        private readonly IQueryConstantsModel constantsModel;

        [ImportingConstructor]
        public VentRetrieverFactory(IEnumerable<IVentRetriever> ventRetrievers,
            IQueryConstantsModel constantsModel,
            [Instance(IsOptional = true)] ILogging<VentRetrieverFactory> logging = null)
        {
            Logging = logging;
            this.ventRetrievers = ventRetrievers;
            this.constantsModel = constantsModel;
        }

        public ILogging Logging { get; }

        public IVentRetriever GetVentRetriever(HipcConfiguration instrumentKey)
        {
            // Fails early with a specific message instead of letting Single fail on an empty
            // sequence.
            if (!ventRetrievers.Any())
                throw new Exception($"No {nameof(IVentRetriever)} found for getting vent name with method: {nameof(GetVentRetriever)}");

            bool hasTolerance = constantsModel.TryGetConstant<double>(ConstantsKeys.VentPrescriptionTolerance,
                instrumentKey.ToHearingDeviceConfiguration(), out _);

            if (!hasTolerance)
            {
                Logging?.Info("VentPrescriptionTolerance could not be retrieved from Constants model. HardCoded VentMatrix will be used.");
            }

            // Single throws if no retriever, or more than one, reports the matching tolerance
            // support.
            return ventRetrievers.Single(ventNameMethod => ventNameMethod.SupportsVentPrescriptionTolerance == hasTolerance);
        }
    }
}
