/*
 * Reads vent compensation data from a device's production-register units and builds a spectrum of
 * the combined applied compensation. GetVentCompensation finds the unit named "VentCompensation"
 * and returns the first row of one of its matrix properties. GetVentCompensationApplied24 calls it
 * for the linear and non-linear rows, adds them band by band, and pairs the sums with center
 * frequencies resolved through the lazily created constants model and configuration key. A 16-band
 * result is interpolated to 24 bands.
 */
using Syrora.MpConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Helper exporting helpers for vent compensation
    /// </summary>
    [Export(typeof(IVentCompensationHelper))]
    public class VentCompensationHelper : IVentCompensationHelper
    {
        private readonly Lazy<IQueryConstantsModel> queryConstantsModel;
        private readonly Lazy<IHardwareAbstractionFacadeConfiguration> configuration;

        [ImportingConstructor]
        public VentCompensationHelper(Lazy<IQueryConstantsModel> queryConstantsModel, Lazy<IHardwareAbstractionFacadeConfiguration> configuration)
        {
            this.queryConstantsModel = queryConstantsModel;
            this.configuration = configuration;
        }

        public double[] GetVentCompensation(IEnumerable<HalDataTypes.Unit> units, string propertyName)
        {
            // SingleOrDefault throws if more than one unit has this name; a null unit list gives
            // null.
            var unit = units?.SingleOrDefault(unit => string.CompareOrdinal(unit.Name, "VentCompensation") == 0);
            // A property with this name that is not a MatrixDoubleProperty becomes null through
            // the cast.
            var property = unit?.Properties?.SingleOrDefault(propery => propery.Name == propertyName) as MatrixDoubleProperty;
            // Only the first matrix row is returned, or null when the unit or property is absent.
            return property?.Value.First();
        }

        public Spectrum GetVentCompensationApplied24(
            HalDataTypes.DeviceData deviceData,
            double[] centerFrequencies,
            double[] interpolationConstants16Vs24Bands)
        {
            double[] applied_linear = GetVentCompensation(deviceData.ProdRegs.Units, "AppliedLinear");

            double[] applied_non_linear = GetVentCompensation(deviceData.ProdRegs.Units, "AppliedNonLinear");

            // Zip stops at the shorter array, so rows of 16 and 24 values give 16 sums.
            double[] applied_linear_and_non_linear = applied_linear.Zip(applied_non_linear, (a, b) => a + b).ToArray();

            Spectrum applied_linear_and_non_linear_spectrum = new Spectrum();
            applied_linear_and_non_linear_spectrum.Frequencies = queryConstantsModel.Value.GetConstant<double[]>(configuration.Value.ASTHIGainMPOCenterFrequenciesKey, deviceData.HipcConfiguration.ToHearingDeviceConfiguration());
            applied_linear_and_non_linear_spectrum.Values = applied_linear_and_non_linear;

            // Interpolation runs only for exactly 16 frequencies; any other count is returned as
            // it is.
            if (applied_linear_and_non_linear_spectrum.Frequencies.Length != 16)
            {
                return applied_linear_and_non_linear_spectrum;
            }

            Spectrum applied_linear_and_non_linear_16 = applied_linear_and_non_linear_spectrum.Interpolate16To24(centerFrequencies, interpolationConstants16Vs24Bands);
            return applied_linear_and_non_linear_16;
        }
    }
}
