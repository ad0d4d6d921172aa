using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    /// <summary>
    /// Read-only transformation: it shows the reserve-gain level derived from the local
    /// volume-control max limit and never writes prod regs back.
    /// </summary>
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class ReserveGainTransformation : MatrixTrimmerTransformationBase, ITrimmerTransformation, ILoggable
    {
        private readonly IVolumeControlLimitCalculator volumeControlLimitCalculator;

        [ImportingConstructor]
        public ReserveGainTransformation(IQueryVariabilityModel fvmModel,
            IVolumeControlLimitCalculator volumeControlLimitCalculator,
            [Instance(IsOptional = true)] Lazy<ILegalizerEngine> legalizer = null,
            [Instance(IsOptional = true)] ILogging<ReserveGainTransformation> logging = null) :
            base(fvmModel, legalizer)
        {
            Logging = logging;
            this.volumeControlLimitCalculator = volumeControlLimitCalculator;
        }

        public ILogging Logging { get; private set; }

        #region ITrimmerTransformations Members

        public String Name
        {
            get { return "ReserveGainTransformation"; }
        }

        public TrimmerTransformationType TransformationType
        {
            get { return TrimmerTransformationType.ProdRegsBased; }
        }

        /// <summary>
        /// Apply.
        /// </summary>
        /// <param name="arguments">Get arguments.</param>
        /// <returns>Trimmer state to be applied.</returns>
        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            try
            {
                var trimmerState = new TrimmerState
                {
                    MatrixTrimmerValue = ToMatrixTrimmer(arguments.TrimmerDefinition, arguments.AccessibleProdRegs)
                };

                return trimmerState;
            }
            catch (Exception exception)
            {
                // Any failure while reading prod regs yields a fixed fallback instead of an
                // exception, so the fitter always sees some value.
                this.Log().Error("ReserveGainTransformation failed. Dummy trimmer returned back", exception);

                // Return a dummy trimmer that shows a level 5, which all products have
                var trimmer = this.CreatePrototype(arguments.TrimmerDefinition);
                // Level 5 is used as the fallback because the comment states all products have it;
                // MinDelta 2.5 keeps the step size set for the prototype.
                trimmer.Value = BoxAsMatrix(5);
                trimmer.MinDelta = 2.5;
                return new TrimmerState
                {
                    MatrixTrimmerValue = trimmer
                };
            }
        }

        /// <summary>
        /// Execute.
        /// </summary>
        /// <param name="arguments">Change arguments.</param>
        /// <returns>Returns true if something was changed otherwise false.</returns>
        public bool Execute(TrimmerChangeArguments arguments)
        {
            // This trimmer is READ ONLY
            var message = string.Format(CultureInfo.InvariantCulture, "ReserveGain trimmer is READ ONLY - no changes performed.");
            // Always reports no change, so callers never mark prod regs as modified for this
            // trimmer.
            this.Log().Info(message);
            return false;
        }

        #endregion

        private MatrixTrimmer ToMatrixTrimmer(TrimmerDefinition trimmerDefinition, IReadOnlyCollection<ProdRegsValue> prodRegs)
        {
            // The "Type" prod reg is validated before the transform, so a missing or empty global
            // type throws here and falls into the fallback in GetTrimmer.
            var volumeControlProdReg = prodRegs.GetProdReg<DoubleProdRegs>("VolumeControlMaxLimitLocal");
            var globalVControlTypeProdReg = ValidateAndGetVCGlobalTypeProdReg(prodRegs);
            return Transform(trimmerDefinition, volumeControlProdReg, globalVControlTypeProdReg);
        }

        /// <summary>
        /// This Value is the one the user sees.
        /// Level1 results in the FittingMgr.VolumeControlMaxLimitLocal="-8"
        /// Level2 results in the FittingMgr.VolumeControlMaxLimitLocal="-6.5"
        /// Level3 results in the FittingMgr.VolumeControlMaxLimitLocal="-5"
        /// Level4 results in the FittingMgr.VolumeControlMaxLimitLocal="-3.5"
        /// Level5 results in the FittingMgr.VolumeControlMaxLimitLocal="-2"
        /// See CST: 1410-2272 and CST: 1405-2509.
        /// This Value internally gets translated to a reserve gain value through a constant in PSI-MP - this is done by the
        /// API calls Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers.IVolumeControlLimitCalculator.GetVolumeControlDbForStep
        /// and Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers.IVolumeControlLimitCalculator.GetStepForVolumeControlDb.
        /// This value is later converted in the product to the reserve gain value.
        /// </summary>
        private MatrixTrimmer Transform(TrimmerDefinition trimmerDefinition, DoubleProdRegs reserveGainProdReg, StringProdRegs globalVControlType)
        {
            var trimmer = this.CreatePrototype(trimmerDefinition);

            // A level 1 to 5 value
            trimmer.Value = new[] { new double[1] };
            // The prod reg is copied so the cast and read do not touch the caller's instance.
            var prodReg = reserveGainProdReg.Copy(); // The prod reg is an integer value
            // The double is truncated to int before the lookup, so a fractional stored value such
            // as 2.7 maps to step 2.
            trimmer.Value[0][0] = volumeControlLimitCalculator.GetVolumeControlDbForStep((int)prodReg.Value, globalVControlType.Value);
            return trimmer;
        }

        /// <summary>
        /// Validates and returns volume control global type prod reg.
        /// </summary>
        /// <param name="prodRegs">The prod regs.</param>
        /// <returns>Volume control global type.</returns>
        /// <exception cref="System.ArgumentException">Value of Type prod reg is null or empty.</exception>
        private static StringProdRegs ValidateAndGetVCGlobalTypeProdReg(IReadOnlyCollection<ProdRegsValue> prodRegs)
        {
            // FirstOrDefault picks the first "Type" entry; if that entry is not a StringProdRegs
            // the as-cast yields null and the first exception fires.
            var volumeControlGlobalTypeProdReg = prodRegs.Where(prodReg => prodReg.Name.Equals("Type")).Select(prodReg => prodReg as StringProdRegs).FirstOrDefault();
            if (volumeControlGlobalTypeProdReg == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Wrong prod reg type. {0} is expected", typeof(StringProdRegs)), "prodRegs");
            }

            // An empty type string is rejected as well, because the step lookup needs a concrete
            // volume-control type.
            if (string.IsNullOrEmpty(volumeControlGlobalTypeProdReg.Value))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Value of <{0}> prod reg is null or empty.", typeof(StringProdRegs)), "prodRegs");
            }

            return volumeControlGlobalTypeProdReg;
        }
    }
}
