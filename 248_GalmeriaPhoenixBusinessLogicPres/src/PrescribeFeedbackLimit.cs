/*
 * Builds the "FeedbackLimit" prescription unit holding a predicted gain limit array, with
 * LimitHasBeenMeasured written as false. A hearing instrument with no vent reads the open-dome
 * constant. Any other configuration wraps its equivalent vent diameter in a selection gate and
 * looks up "CACP.PredictedFeedbackLimit2". When that lookup fails, it falls back to one row of
 * "CACP.PredictedFeedbackLimit", chosen by the diameter's bucket.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Syrora.MpConfig;

using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeFeedbackLimit : IPrescribeUnit
    {
        private readonly IQueryHipcModel hipcModel;
        private readonly IQueryConstantsModel constantsModel;
        private readonly IQueryHipcModelUtility queryHipcModelUtility;

        [ImportingConstructor]
        public PrescribeFeedbackLimit(IQueryHipcModel hipcModel, IQueryConstantsModel constantsModel, IQueryHipcModelUtility queryHipcModelUtility)
        {
            this.hipcModel = hipcModel;
            this.constantsModel = constantsModel;
            this.queryHipcModelUtility = queryHipcModelUtility;
        }

        /// <inheritdoc />
        public string ProdRegsUnitName => "FeedbackLimit";

        /// <inheritdoc />
        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            return new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {
                ["GainLimitFor0dBLoopgain", false] = GetPredictedIgMax(prescribeContext.InstrumentKey()),
                ["LimitHasBeenMeasured", false] = false
            }.ToProdRegsUnit();
        }

        private double[] GetPredictedIgMax(HipcConfiguration hipcConfiguration)
        {
            if (hipcConfiguration == null)
            {
                throw new ArgumentNullException(nameof(hipcConfiguration));
            }

            // A missing device type counts as a hearing instrument, so only an explicit other type
            // skips the open-dome branch.
            var hearingDeviceTypeIsHI = (hipcConfiguration.HearingDeviceType() ?? "HIPC.HearingDeviceType.HI") == "HIPC.HearingDeviceType.HI";
            var vent = hipcConfiguration.Vent();
            if ("HIPC.Vent.None" == vent && hearingDeviceTypeIsHI)
            {
                // Open dome
                return constantsModel.GetConstant<double[]>("CACP.PredictedFeedbackLimitOpenDome", hipcConfiguration.ToHearingDeviceConfiguration());
            }
            else
            {
                var ventDiameter = queryHipcModelUtility.GetEquivalentVentDiameter(hipcModel, hipcConfiguration);
                // The gate passes the diameter to the constants model so the lookup can select a
                // value for that vent size.
                SelectionGate[] selectionGateVentDiameter =
                {
                    new SelectionGateDouble
                    {
                        Name = "CACP.VentDiameter",
                        Value = ventDiameter
                    }
                };
                return GetPredictedIgMax(hipcConfiguration, selectionGateVentDiameter);
            }
        }

        private double[] GetPredictedIgMax(HipcConfiguration hipcConfiguration, SelectionGate[] selectionGateVentDiameter)
        {
            var productModel = hipcConfiguration.ToHearingDeviceConfiguration();
            if (!constantsModel.TryGetConstant("CACP.PredictedFeedbackLimit2", productModel, selectionGateVentDiameter, out double[] constant))
            {
                // The cast relies on the caller placing a SelectionGateDouble first in the array,
                // as the overload above does.
                var selectionGateDouble = (SelectionGateDouble)selectionGateVentDiameter.First();
                var ventDiameter = selectionGateDouble.Value;
                // A diameter that counts as zero under DoubleComparer(2) keeps row index 0.
                var isZero = new DoubleComparer(2).Equals(ventDiameter, 0d);
                int productSpecificVentDiameter = 0;

                if (!isZero)
                {
                    var list = new List<double> { 1.2, 1.7, 2.2, 2.7, 3.7, 4.7, 15 };
                    // The row index is the position of the first bucket bound at or above the
                    // diameter, plus one. For example, 2.0 first meets 2.2 at position 2, giving
                    // row 3, and 1.0 gives row 1.
                    productSpecificVentDiameter = list.FindIndex(d => d >= ventDiameter) + 1;
                }

                // Indices from 0 to 7 can occur, so the fallback constant needs at least eight
                // rows.
                return constantsModel.GetConstant<double[][]>("CACP.PredictedFeedbackLimit", productModel)[productSpecificVentDiameter];
            }

            return constant;
        }
    }
}
