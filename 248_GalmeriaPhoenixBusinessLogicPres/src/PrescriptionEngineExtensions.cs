// Own code: extension methods, constants and helpers the prescription engine's files call that no part holds,
// written from their callers.
using System.Linq;
using MathNet.Numerics.Interpolation;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Shortcuts on the prescribe context for the instrument of the ear being prescribed.
    /// </summary>
    internal static class PrescribeContextExtensions
    {
        public static InstrumentSelectionData SideInstrument(this IPrescribeContext prescribeContext) =>
            prescribeContext.InstrumentSelectionData.Value(prescribeContext.Side);

        public static HipcConfiguration InstrumentKey(this IPrescribeContext prescribeContext) =>
            prescribeContext.SideInstrument().InstrumentKey;

        /// <summary>
        /// The instrument generation of the prescribed ear; null when it is not known.
        /// </summary>
        public static Version Generation(this IPrescribeContext prescribeContext) =>
            Version.TryParse(prescribeContext.SideInstrument()?.InstrumentGeneration, out var generation) ? generation : null;

        public static void Deconstruct(this InstrumentSelectionData instrument, out HipcConfiguration instrumentKey, out ProgramConfiguration programs)
        {
            instrumentKey = instrument.InstrumentKey;
            programs = instrument.Programs;
        }

        /// <summary>
        /// Binaural master control is on for a binaural fitting whose two instruments are both wireless.
        /// </summary>
        public static bool IsBinauralMasterControlOn(this Sideable<InstrumentSelectionData> instrumentSelectionData)
        {
            var sides = new[] { StrictSide.Left, StrictSide.Right };
            return sides.All(side => instrumentSelectionData?.Value(side)?.InstrumentKey is { } instrumentKey
                && !string.IsNullOrEmpty(instrumentKey.WirelessRF())
                && instrumentKey.WirelessRF() != "HIPC.WirelessRF.No");
        }

        /// <summary>
        /// A program takes the microphone unless its template's only microphone path input gain variant is off; no
        /// variant or several count as microphone.
        /// </summary>
        public static bool IsMicProgram(this ProgramSetup programSetup, HipcConfiguration instrumentKey, IQueryVariabilityModel queryVariabilityModel)
        {
            var variants = queryVariabilityModel.GetVariants(instrumentKey.ToHearingDeviceConfiguration(), programSetup.ProgramTemplate, "PTM.MicPathInputGain");
            return variants?.Length != 1 || !variants[0].EndsWith(".Off", StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// Client facts the prescription rules ask for.
    /// </summary>
    internal static class ClinicalPatientDataExtensions
    {
        private const int AdultInMonths = 18 * 12;

        public static bool IsChild(this ClinicalPatientData clientData) =>
            clientData.AgeInMonths >= 0 && clientData.AgeInMonths < AdultInMonths;

        public static RealEarData GetRealEarData(this ClinicalPatientData clientData, StrictSide side) =>
            clientData.RealEarData?.Value(side);

        public static T GetPersonalizationRule<T>(this ClinicalPatientData clientData) where T : PersonalizationRule =>
            clientData.PersonalizationRules?.OfType<T>().FirstOrDefault();
    }

    /// <summary>
    /// Named values of a production-register unit.
    /// </summary>
    internal static class ProdRegsUnitValues
    {
        public static string StringValue(ProdRegsUnit unit, string name) =>
            unit.StringValue.Single(value => value.Name == name).Value;

        public static double DoubleValue(ProdRegsUnit unit, string name) =>
            unit.DoubleValue.Single(value => value.Name == name).Value;

        public static double[][] MatrixDoubleValue(this ProdRegsUnit unit, string name) =>
            unit.MatrixDouble.Single(value => value.Name == name).Value;

        public static double[] VectorDoubleValue(this ProdRegsUnit unit, string name) =>
            unit.VectorDouble.Single(value => value.Name == name).Value;

        public static ProdRegsUnit GetUnit(this ProgramProdRegs programProdRegs, string name) =>
            programProdRegs.ProgramUnits.Single(unit => unit.Name == name);
    }

    /// <summary>
    /// Acoustic option checks of the earpiece and hook prescription.
    /// </summary>
    internal static class AcousticOptionExtensions
    {
        public static bool IsDome(this AcousticOption earpiece, IQueryHipcModel queryHipcModel, HipcConfiguration instrumentKey) =>
            string.Equals(instrumentKey.GetEarpieceType(queryHipcModel, earpiece.Value), "HIPC.Earpiece.Type.Dome", StringComparison.OrdinalIgnoreCase);

        public static bool IsCordaHook(this AcousticOption hook) =>
            hook?.Value != null && hook.Value.StartsWith("HIPC.Hook.Corda", StringComparison.Ordinal);
    }

    /// <summary>
    /// Matrix and spectrum helpers of the prescription.
    /// </summary>
    internal static class PrescriptionArrayExtensions
    {
        public static int RowCount(this double[][] matrix) => matrix.Length;

        public static int ColumnCount(this double[][] matrix) => matrix.Length == 0 ? 0 : matrix[0].Length;

        public static double[] GetColumn(this double[][] matrix, int column) => matrix.Select(row => row[column]).ToArray();

        /// <summary>
        /// The spectrum on the reference frequencies that lie within [minimum, maximum].
        /// </summary>
        public static Spectrum GetSubsetSpectrumFromReferenceFrequencies(this Spectrum spectrum, double minimumFrequency, double maximumFrequency, double[] referenceFrequencies) =>
            spectrum.ToFrequencies(referenceFrequencies.Where(frequency => frequency >= minimumFrequency && frequency <= maximumFrequency).ToArray());
    }

    /// <summary>
    /// Interpolation helpers.
    /// </summary>
    internal static class MathLib
    {
        /// <summary>
        /// Piecewise cubic Hermite (shape-preserving) interpolation through the points.
        /// </summary>
        public static Func<double, double> CreatePchipInterpolant(double[] x, double[] y)
        {
            var interpolation = CubicSpline.InterpolatePchipSorted(x, y);
            return interpolation.Interpolate;
        }
    }

    /// <summary>
    /// Names of the constants model the prescription reads.
    /// </summary>
    internal static class ConstantsKeys
    {
        public const string VentPrescriptionTolerance = "CACP.VentPrescriptionTolerance";
    }

    /// <summary>
    /// Sensor names the prescription logs to.
    /// </summary>
    internal static class Sensors
    {
        public const string VentPrescription = "VentPrescription";
    }

    /// <summary>
    /// Values of the instrument configuration (HIPC) the prescription writes and compares.
    /// </summary>
    internal static class HipcValues
    {
        internal static class Earpiece
        {
            public const string None = "HIPC.Earpiece.None";
            public const string Mould = "HIPC.Earpiece.Mould";
            public const string PowerMould = "HIPC.Earpiece.PowerMould";
            public const string PowerPlusMould = "HIPC.Earpiece.PowerPlusMould";
            public const string PowerMouldPowerPlus1 = "HIPC.Earpiece.PowerMouldPowerPlus1";
            public const string MicroMouldShort = "HIPC.Earpiece.MicroMouldShort";
            public const string MicroMouldLong = "HIPC.Earpiece.MicroMouldLong";
            public const string MicroShellShort = "HIPC.Earpiece.MicroShellShort";
            public const string MicroShellLong = "HIPC.Earpiece.MicroShellLong";
            public const string PowerMicroShellLong = "HIPC.Earpiece.PowerMicroShellLong";
            public const string PowerPlusMicroShellLong = "HIPC.Earpiece.PowerPlusMicroShellLong";
            public const string LiteTip = "HIPC.Earpiece.LiteTip";
            public const string CustomEarpieceCIC = "HIPC.Earpiece.CustomEarpieceCIC";
            public const string CustomEarpieceIIC = "HIPC.Earpiece.CustomEarpieceIIC";
            public const string CustomEarpieceITC = "HIPC.Earpiece.CustomEarpieceITC";
            public const string CustomEarpieceITE = "HIPC.Earpiece.CustomEarpieceITE";
            public const string CustomEarpieceITCandITE = "HIPC.Earpiece.CustomEarpieceITCandITE";
            public const string CustomEarpieceITx = "HIPC.Earpiece.CustomEarpieceITx";
            public const string CustomEarpieceITxP = "HIPC.Earpiece.CustomEarpieceITxP";
        }

        internal static class Vent
        {
            public const string None = "HIPC.Vent.None";
            public const string ClosedVent = "HIPC.Vent.ClosedVent";
            public const string CollectionVent1Point4mm = "HIPC.Vent.CollectionVent1Point4mm";
            public const string OvalVent17x08 = "HIPC.Vent.OvalVent17x08";
            public const string LiteTipVent0Point7mm = "HIPC.Vent.LiteTipVent0Point7mm";
            public const string MicroMouldVent0Point8mm = "HIPC.Vent.MicroMouldVent0Point8mm";
            public const string MicroMouldVent0Point8mmLong = "HIPC.Vent.MicroMouldVent0Point8mmLong";
            public const string MicroShellVent0Point8mm = "HIPC.Vent.MicroShellVent0Point8mm";
            public const string MicroShellVent0Point8mmLong = "HIPC.Vent.MicroShellVent0Point8mmLong";
            public const string Vent1Point8mm = "HIPC.Vent.Vent1Point8mm";
        }
    }
}
