/*
 * Prescribes the PowerBass unit. It reads the instrument selected for the fitting side, asks the
 * HIPC model utility for its equivalent vent diameter, maps that diameter to a bass boost
 * strength, and writes the result into a fresh wrapper of the unit spec before converting it to a
 * ProdRegsUnit.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(new[] { typeof(IPrescribeUnit) }, IsSingleton = true)]
    internal class PrescribePowerBass : IPrescribeUnit
    {
        private readonly IQueryHipcModel hipcModel;
        private readonly IQueryHipcModelUtility queryHipcModelUtility;

        [ImportingConstructor]
        public PrescribePowerBass(IQueryHipcModel hipcModel, IQueryHipcModelUtility queryHipcModelUtility)
        {
            this.hipcModel = hipcModel;
            this.queryHipcModelUtility = queryHipcModelUtility;
        }

        public string ProdRegsUnitName => "PowerBass";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var hipcId = prescribeContext.InstrumentSelectionData.Value(prescribeContext.Side).InstrumentKey;
            var equivalentVentDiameter = queryHipcModelUtility.GetEquivalentVentDiameter(hipcModel, hipcId);
            var prodRegsUnitWrapper = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName]);
            prodRegsUnitWrapper["BassBoostStrength", false] = DiameterToBassStrength(hipcId, equivalentVentDiameter);

            return prodRegsUnitWrapper.ToProdRegsUnit();
        }

        // Only wireless RF instruments get a boost; all others get "Off". Each threshold is an
        // inclusive upper bound, so 0.8 gives Off, 1.5 gives Low, 3 gives Medium and 3.2 gives
        // High. A NaN diameter fails every comparison and ends as "Off".
        private static string DiameterToBassStrength(HipcConfiguration HipcConfiguration, double diameter)
        {
            if (HipcConfiguration.WirelessRF() == "HIPC.WirelessRF.Yes")
            {
                if (diameter <= 0.8)
                {
                    return "Off";
                }

                if (diameter <= 1.8)
                {
                    return "Low";
                }

                if (diameter <= 3)
                {
                    return "Medium";
                }

                if (diameter > 3)
                {
                    return "High";
                }
            }

            return "Off";
        }
    }
}
