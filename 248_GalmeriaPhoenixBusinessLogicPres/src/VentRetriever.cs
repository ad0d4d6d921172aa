using Syrora.AudiologyService;
using Syrora.MpConfig;
using System;
using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Allows retrieval of VentName using the vent matrix model from MP config.
    /// </summary>
    [Export(Implements = new[] {typeof(IVentRetriever)}, IsSingleton = true)]
    internal class VentRetriever : IVentRetriever
    {
        private readonly IQueryHipcModel hipcModel;
        private readonly IQueryConstantsModel constantsModel;

        // Chosen by the factory when the constants model holds a vent prescription tolerance.
        public bool SupportsVentPrescriptionTolerance => true;

        [ImportingConstructor]
        public VentRetriever(IQueryHipcModel hipcModel, IQueryConstantsModel constantsModel)
        {
            this.hipcModel = hipcModel;
            this.constantsModel = constantsModel;
        }

        /// <summary>
        /// This method is used to retrieve the vent name for a given hipc configuration.
        /// </summary>
        /// <param name="ventSize"></param>
        /// <param name="earPiece"></param>
        /// <param name="hipcConfiguration"></param>
        /// <returns></returns>
        public string GetVent(double ventSize, string earPiece, HipcConfiguration hipcConfiguration)
        {
            /* The vent matrix is not stored in a configuration bundle but is stored in the HIPC database.
            There are three steps to retrieve them:
            1. Retrieve all prescribable vents using the earpiece name from the HIPC database, keyed by equivalent diameter.
            2. Then order the vents from biggest to smallest and use the smallest one as default.
            3. From the large vents onwards, find the biggest one that is smaller to what the algorithm calculates.
             */
            var config = hipcConfiguration.ToHearingDeviceConfiguration();
            var allVents = hipcModel.GetAvailableVents(config, earPiece);
            var ventDiameter = new System.Collections.Generic.Dictionary<string, double>();
            var tolerance = constantsModel.GetConstant<double>(ConstantsKeys.VentPrescriptionTolerance, config);

            // In the Matrix all the vents have a rounded value and the ventMatrix as well
            foreach (var vent in allVents)
            {
                // A vent is kept only if "CanBePrescribed" is found, first without and then with
                // the fitting level, and is true. A missing property skips the vent.
                if ((!hipcModel.TryGetHipcPropertyValue(config, new[] { earPiece, vent }, "CanBePrescribed", out bool ventCanBePrf) && 
                     !hipcModel.TryGetHipcPropertyValue(config, new[] { earPiece, vent, hipcConfiguration.FittingLevel() }, "CanBePrescribed", out ventCanBePrf)) || !ventCanBePrf) continue;

                var equivDiameter = hipcConfiguration.GetEquivalentDiameter(hipcModel, vent);

                //Subtracting tolerance to catch any vents whose sizes are near 
                equivDiameter -= tolerance;
                // Add throws on a duplicate key, so the vent list for one earpiece must not repeat
                // a name.
                ventDiameter.Add(vent, equivDiameter);
            }

            // Every vent may be filtered out as not prescribable; this throws instead of returning
            // nothing.
            if (!ventDiameter.Any())
            {
                throw new PrescriptionException($"No vents available for earpiece: {earPiece} and fitting level {hipcConfiguration.FittingLevel()}");
            }

            var sortedVents = ventDiameter.OrderByDescending(v => v.Value).ToArray();
            // Rounds to one decimal before comparing, e.g. 1.25 becomes 1.3, matching the rounded
            // matrix values.
            ventSize = Math.Round(ventSize, 1, MidpointRounding.AwayFromZero);
            
            // Sorted largest first, so the first reduced diameter at or below the size is the
            // biggest vent that fits.
            foreach (var possibleVent in sortedVents)
            {
                if (ventSize >= possibleVent.Value)
                {
                    return possibleVent.Key;
                }
            }

            // Getting Small clinical setting: KMedium 3 which is below (4.41) the lowest value in HIPC.
            return sortedVents.Last().Key;
        }
    }
}
