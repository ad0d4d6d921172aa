/*
 * Supplies per-device legalizer constants as arrays, fetched on demand from a constants model.
 * SetupConfigurationData must run before any property is read. It converts the HIPC configuration
 * to a device description and installs one Lazy per constant, so each lookup happens at most once
 * per setup, on first read. Each public property reads its Lazy and passes the value through Copy,
 * which accepts only double[] and double[][]. Calling setup again replaces every Lazy, so later
 * reads query with the new device.
 */
using System;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.Legalizer
{
    internal sealed class LegalizerConfiguration : ILegalizerConfiguration
    {
        /// <summary>
        /// Source for every constant except the standard specification frequencies and the tubing
        /// correction, which come from AudiologicalConstants.
        /// </summary>
        private readonly IQueryConstantsModel queryConstantsModel;
        /// <summary>
        /// All Lazy fields stay null until SetupConfigurationData runs, so reading any property
        /// before then fails with a NullReferenceException.
        /// </summary>
        private Lazy<double[]> gainMpoInterfaceCenterFrequencies;
        private Lazy<double[]> iGMaxInterfaceCenterFrequencies;
        private Lazy<double[]> standardSpecificationFrequencies;
        private Lazy<double[]> hookCorrection;
        private Lazy<double[]> attachmentCorrection;
        private Lazy<double[]> outputCorrectionReceiverSpeaker;
        private Lazy<double[][]> tubingCorrection;
        private Lazy<double[][]> tec;
        private Lazy<double[][]> pdc;

        public LegalizerConfiguration(IQueryConstantsModel queryConstantsModel)
        {
            this.queryConstantsModel = queryConstantsModel;
        }

        public void SetupConfigurationData(HipcConfiguration hipcConfiguration)
        {
            var hipcDevice = hipcConfiguration.ToHearingDeviceConfiguration();

            // The true flag selects ExecutionAndPublication mode, so concurrent first reads run
            // each query only once. The closures capture hipcDevice and hipcConfiguration from
            // this call.
            this.gainMpoInterfaceCenterFrequencies = new Lazy<double[]>(() => this.queryConstantsModel.GetConstant<double[]>("ASTHI.GainMPOInterfaceCenterFrequencies", hipcDevice), true);
            this.iGMaxInterfaceCenterFrequencies = new Lazy<double[]>(() => this.queryConstantsModel.GetConstant<double[]>("ASTHI.IGMaxInterfaceCenterFrequencies", hipcDevice), true);
            this.standardSpecificationFrequencies = new Lazy<double[]>(() => AudiologicalConstants.StandardSpecificationFrequencies, true);
            this.hookCorrection = new Lazy<double[]>(() => this.queryConstantsModel.GetConstant<double[]>("HWIP.HookCorrection", hipcDevice), true);
            this.outputCorrectionReceiverSpeaker = new Lazy<double[]>(() => this.queryConstantsModel.GetConstant<double[]>("CACP.OutputCorrectionReceiverSpeaker", hipcDevice), true);
            this.tubingCorrection = new Lazy<double[][]>(() => AudiologicalConstants.GetTubingCorrection(hipcConfiguration.Tubing()).ToJaggedArray(), true);
            this.tec = new Lazy<double[][]>(() => this.queryConstantsModel.GetConstant<double[][]>("ASTHI.Tec", hipcDevice), true);
            this.pdc = new Lazy<double[][]>(() => this.queryConstantsModel.GetConstant<double[][]>("ASTHI.PDC", hipcDevice), true);
            // When the device has no attachment correction constant, a zero array is used instead,
            // with one entry per standard specification frequency; for example, eight frequencies
            // give eight zeros.
            this.attachmentCorrection = new Lazy<double[]>(() =>
                this.queryConstantsModel.TryGetConstant("ASTHI.AttachmentCorrection", hipcDevice, out double[] constant) ? constant : Enumerable.Repeat(0.0, StandardSpecificationFrequencies.Length).ToArray(), true);
        }

        public double[] GainMPOInterfaceCenterFrequencies => Copy(this.gainMpoInterfaceCenterFrequencies.Value);
        public double[] IGMaxInterfaceCenterFrequencies => Copy(this.iGMaxInterfaceCenterFrequencies.Value);
        public double[] StandardSpecificationFrequencies => Copy(this.standardSpecificationFrequencies.Value);
        public double[] HookCorrection => Copy(this.hookCorrection.Value);
        public double[] AttachmentCorrection => Copy(this.attachmentCorrection.Value);
        public double[] OutputCorrectionReceiverSpeaker => Copy(this.outputCorrectionReceiverSpeaker.Value);
        public double[][] TubingCorrection => Copy(this.tubingCorrection.Value);
        public double[][] Tec => Copy(this.tec.Value);
        public double[][] Pdc => Copy(this.pdc.Value);

        /// <summary>
        /// Dispatches on the runtime type of value. A null value matches neither type pattern and
        /// ends in the ArgumentException, so a constant query that returns null shows up as that
        /// exception when the property is read.
        /// </summary>
        private static T Copy<T>(T value)
        {
            switch (value)
            {
                case double[] _:
                    return (T)(object)((double[])(object)value).Copy();
                case double[][] _:
                    return (T)(object)((double[][])(object)value).Copy();
                default:
                    throw new ArgumentException($"Not valid type: {typeof(T)}");
            }
        }
    }
}
