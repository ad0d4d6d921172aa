/*
 * Prescribes the RealEarCompensation unit by writing the value arrays of the corrected RECDD and
 * the REUGD spectra from the general-scope real-ear provider into the RECDD and OEGD entries. The
 * logger is injected as optional, and when the AutoFitManager sensor is enabled the written RECDD
 * array is logged together with the side.
 */
using Syrora.AudiologyService;
using Syrora.MpConfig;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.CoreContracts;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeRealEarCompensation : IPrescribeUnit, ILoggable
    {
        private readonly IGeneralScopeRealEarDataProvider generalScopeRealEarDataProvider;

        [ImportingConstructor]
        public PrescribeRealEarCompensation(
            IGeneralScopeRealEarDataProvider generalScopeRealEarDataProvider,
            [Instance(IsOptional = true)] ILogging<PrescribeRealEarCompensation> logging = null)
        {
            this.generalScopeRealEarDataProvider = generalScopeRealEarDataProvider;
            Logging = logging;
        }
        public ILogging Logging { get; }
        public string ProdRegsUnitName => "RealEarCompensation";
        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            ProdRegsUnitWrapper realEarCompensationUnit = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName]);

            realEarCompensationUnit["RECDD"] = generalScopeRealEarDataProvider.GetCorrectedRECDD(prescribeContext).Values;
            // The REUGD curve is stored under the entry name OEGD.
            realEarCompensationUnit["OEGD"] = generalScopeRealEarDataProvider.GetREUGD(prescribeContext).Values;

            // The sensor check means the value is read back and the message is built only when the
            // sensor is on.
            if (this.Log().IsSensorEnabled("AutoFitManager"))
            {
                this.Log().Sensor(realEarCompensationUnit.Value<double[]>("RECDD"), "AutoFitManager", $"{nameof(PrescribeRealEarCompensation)} - {nameof(Prescribe)}: RECDDCorrected side: {prescribeContext.Side}");
            }
            return realEarCompensationUnit.ToProdRegsUnit();

        }
    }
}
