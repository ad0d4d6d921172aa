/*
 * Reads a named transfer function from the constants database for the current instrument and
 * resamples it onto the model frequencies as a decibel spectrum. GetTransferFunction looks up the
 * named entry in the constant section of the provider configuration. BuildTransferFunction turns
 * the entry's selection gates into query filters and branches on its type. Complex and plain
 * double arrays are read against the standard frequencies. The default spectrum-table path also
 * substitutes all-zero tables when the instrument marks a dependency as None or when two
 * particular constants are absent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Numerics;
using Syrora.MpConfig;
// using Galmeria.Phoenix.BusinessLogic.PluginApi;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    /// <summary>
    /// Reads a single complex spectrum from constants database
    /// </summary>
    internal class ConstantTransferFunctionProvider : ITransferFunctionProvider
    {
        /// <summary>
        /// Each of these two keys pairs with an instrument property. When that property's value is
        /// the property name plus '.None', a zero table replaces the database lookup.
        /// </summary>
        private const string TecName = "ASTHI.Tec";

        private const string TecDependencyName = "HIPC.Hook";

        private const string TubingCorrectionName = "ASTHI.TubingCorrection";

        private const string TubingCorrectionDependencyName = "HIPC.Tubing";

        private const string NoneName = "None";

        private const string AttachmentCorrectionName = "ASTHI.AttachmentCorrection";

        private readonly IQueryConstantsModel constantsModel;
        private readonly AcousticalModelCacheKey acousticalModelCacheKey;
        private readonly double[] standardFrequencies;
        private readonly TransferFunctionProviderCollection transferFunctionProviderCollection;

        public ConstantTransferFunctionProvider(IQueryConstantsModel constantsModel, AcousticalModelCacheKey acousticalModelCacheKey,
            double[] standardFrequencies, TransferFunctionProviderCollection transferFunctionProviderCollection)
        {
            this.constantsModel = constantsModel;
            this.acousticalModelCacheKey = acousticalModelCacheKey;
            this.standardFrequencies = standardFrequencies;
            this.transferFunctionProviderCollection = transferFunctionProviderCollection;
        }

        /// <summary>
        /// This key and AttachmentCorrectionName are the two keys whose missing constant falls back
        /// to a zero table, so the transfer function still gets values.
        /// </summary>
        private const string SkullSimulator2HeadCompensationName = "CACP.SkullSimulator2HeadCompensation";

        /// <summary>
        ///     Builds and returns a transfer function
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public TransferFunction GetTransferFunction(string name)
        {
            var constantConfigElem = this.transferFunctionProviderCollection.ConstantTransferFunctionProvider.Constant.Single(c => c.Name == name);
            return BuildTransferFunction(acousticalModelCacheKey.SimulationEnvironment, acousticalModelCacheKey.ModelFrequencies, standardFrequencies,
                constantConfigElem);
        }

        public IEnumerable<string> TransferFunctionNames => transferFunctionProviderCollection.ConstantTransferFunctionProvider.Constant.Select(tf => tf.Name);

        /// <summary>
        ///     This method builds the transfer function
        /// </summary>
        /// <param name="modelFrequencies"></param>
        /// <returns></returns>
        private TransferFunction BuildTransferFunction(SimulationEnvironment env, double[] modelFrequencies, double[] frequencies, Constant constantConfigElem)
        {
            var transferFunction = new TransferFunction
            {
                InnerName = constantConfigElem.Name,
                Unit = AcousticalUnit.Decibel
            };

            string constantKey = constantConfigElem.Key;
            // A missing Type is treated as Spectrum, as is any unrecognised type through the
            // default branch.
            string constantXmlType = constantConfigElem.Type ?? "Spectrum";
            // Gates are built once per call; an empty gate list switches the lookup to the ungated
            // constants-model overload.
            var selectionGates = constantConfigElem.SelectionGate.Select(CreateSelectionGate).ToArray();
            PhaseSpectrum spectrum;
            var hearingDeviceConfiguration = env.InstrumentKey.ToHearingDeviceConfiguration();

            switch (constantXmlType)
            {
                case "ComplexSpectrum":
                    // In every branch a failed lookup leaves Values unassigned; the transfer
                    // function still comes back with its name and decibel unit.
                    if (TryGetConstant<Complex[]>(constantKey, hearingDeviceConfiguration, selectionGates, out var constant))
                    {
                        spectrum = new PhaseSpectrum();
                        // Complex values are laid on the standard frequencies.
                        // IntersectByFrequency then matches them against modelFrequencies with
                        // DoubleComparer(0), instead of resampling with ToFrequencies as the other
                        // two branches do.
                        spectrum.SetValues(constant, frequencies);
                        var comp = new DoubleComparer(0);
                        transferFunction.Values = spectrum.IntersectByFrequency(new ReadOnlyCollection<double>(modelFrequencies), comp);
                    }
                    break;
                case "DoubleArray":
                    if (TryGetConstant<double[]>(constantKey, hearingDeviceConfiguration, selectionGates, out var constantData))
                    {
                        spectrum = new PhaseSpectrum
                        {
                            Values = constantData,
                            Frequencies = frequencies
                        };
                        transferFunction.Values = spectrum.ToFrequencies(modelFrequencies);
                    }
                    break;
                default://Spectrum
                    // Only this branch goes through the frequency-aware overload, so the
                    // None-dependency and zero-fallback rules apply to Spectrum constants alone; a
                    // null result skips the assignment.
                    var spectrumData = TryGetConstant<double[][]>(constantKey, hearingDeviceConfiguration, selectionGates, frequencies);
                    if (spectrumData != null)
                    {
                        spectrum = new PhaseSpectrum(spectrumData.ToSpectrum());
                        transferFunction.Values = spectrum.ToFrequencies(modelFrequencies);
                    }
                    break;
            }
            return transferFunction;
        }

        private T TryGetConstant<T>(string key, HearingDeviceConfiguration instrument, SelectionGate[] selectionGates, double[] frequencies)
            where T : class
        {
            // The None check runs before the database lookup, so a Tec or tubing correction stored
            // for the instrument is ignored when its hook or tubing property is None.
            if (TryCreateZeroSpectrumForNoneDependency(key, instrument, frequencies, out double[][] zeroSpectrum))
                return zeroSpectrum as T;
            
            if (TryGetConstant<T>(key, instrument, selectionGates, out var constant))
                return constant;

            // For the attachment and skull-simulator keys a missing constant becomes a two-row
            // table: frequencies [250, 500] give {{250, 500}, {0, 0}}, a flat 0 dB curve.
            if (key == AttachmentCorrectionName || key == SkullSimulator2HeadCompensationName)
                return new double[][] { frequencies, new double[frequencies.Length] } as T;

            return null;
        }

        private bool TryGetConstant<T>(string key, HearingDeviceConfiguration instrument, SelectionGate[] selectionGates, out T constant)
            where T : class
        {
            if (selectionGates.Any())
                return constantsModel.TryGetConstant(key, instrument, selectionGates, out constant);
            return constantsModel.TryGetConstant(key, instrument, out constant);
        }

        private static bool TryCreateZeroSpectrumForNoneDependency(string key, HearingDeviceConfiguration instrument, double[] frequencies,
            out double[][] zeroSpectrum)
        {
            // The property value's ToString is compared with the property name plus '.None'; for
            // HIPC.Hook the text that matches is 'HIPC.Hook.None'.
            bool HasNoneValue(HearingDeviceConfiguration hearingDevice, string hipcProperty) => hearingDevice.Properties[hipcProperty].ToString() == hipcProperty + ".None";
            if (key == TecName && HasNoneValue(instrument, TecDependencyName)
                || key == TubingCorrectionName && HasNoneValue(instrument, TubingCorrectionDependencyName))
            {
                zeroSpectrum = new double[][] { frequencies, new double[frequencies.Length] };
                return true;
            }
            zeroSpectrum = null;
            return false;
        }

        private static SelectionGate CreateSelectionGate(SelectionGateXmlConfig selectionGateElem)
        {
            if (string.Equals(selectionGateElem.ValueType, "int", StringComparison.InvariantCultureIgnoreCase))
                return new SelectionGateInt() { Name = selectionGateElem.Name, Value = int.Parse(selectionGateElem.Value, CultureInfo.InvariantCulture) };
            return new SelectionGateString() { Name = selectionGateElem.Name, Value = selectionGateElem.Value };
        }
    }
}
