/*
 * Builds default acoustical transfer data for the transformation code. A static factory gives a
 * transfer function of 0 dB and zero phase on a given frequency grid. A fresh instance per import
 * hands back the shared standard specification frequencies.
 */
using System;
using Syrora.MpConfig;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    [Export(new Type[] { typeof(AcousticalTransferFunctionHelper) }, IsSingleton = false)]
    internal class AcousticalTransferFunctionHelper
    {
        private readonly IQueryConstantsModel constantsModel;

        [ImportingConstructor]
        public AcousticalTransferFunctionHelper(IQueryConstantsModel constantsModel)
        {
            this.constantsModel = constantsModel;
        }

        // The result keeps the caller's frequencies array itself, not a copy. A null array throws
        // NullReferenceException at frequencies.Length.
        internal static AcousticalTransferFunction GetNullTransferFunction(double[] frequencies)
        {
            PhaseSpectrum value = new PhaseSpectrum
            {
                Frequencies = frequencies,
                Values = new double[frequencies.Length],
                Phases = new double[frequencies.Length]
            };
            return new AcousticalTransferFunction
            {
                Values = value,
                Unit = AcousticalUnit.dB,
                IsLinear = true
            };
        }

        internal double[] GetStandardFrequencies(HipcConfiguration instrument)
        {
            return AudiologicalConstants.StandardSpecificationFrequencies;
        }
    }
}
