/*
 * Declares helpers that offset and legalize gain matrices during a trimmer transformation,
 * recalculate the local volume control limits, and check and return knee-point levels.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.Legalizer;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers
{
	internal interface IGainOffsetTransformationHelper
	{
        double[][] ApplyGainsOffset(ApplyGainsOffsetData data);

        double[][] ApplyMatrixBasedGainOffset(double[][] inputGain, int currentIndex, int newIndex, TrimmerTransformationArguments arguments, Func<int, int, double> gainOffsetFunction, Func<int, int, double> previousGainOffset = null);

        double[][] LegalizeGain(double[][] gain, double[][] kpLevels, TrimmerArgumentsBase arguments);

        void RecalculateMinMaxVolumeControlLocalLimits(TrimmerTransformationArguments arguments, MatrixDoubleProdRegs gainProdReg);

        /// <summary>
        /// The knee-point constant is passed as Lazy, so it is built only when its Value is first
        /// read.
        /// </summary>
        double[][] ValidateAndGetKPLevels(TrimmerArgumentsBase trimmerArguments, Lazy<double[][]> kneePointLevelsConstant);
    }
}
