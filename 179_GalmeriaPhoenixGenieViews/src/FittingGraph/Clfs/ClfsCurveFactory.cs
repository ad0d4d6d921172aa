/*
 * Builds graph curves from Verifit measurement results. The abstract ClfsCurveFactory walks each
 * result and keeps the measured spectra whose type equals the first entry of Source. For each one
 * it asks CanAddCurve, with the result's input level, whether the curve may be drawn, and turns
 * each non-empty spectrum into a Curve of frequency/value points. Each curve gets label and
 * tooltip functions that build their text from localized templates when called. The selected range
 * is attached only when the result's input level key is in the same loudness group as a level in
 * that range. The concrete factories below differ in their source spectrum types, UI curve type
 * and display flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using Point = System.Windows.Point;
using ToBeTranslated.Phoenix1.Core;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.PhoenixInteroperability;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Preferences;
using Galmeria.Phoenix.CommonUI.Support.Verifit;
using Galmeria.Phoenix.GenieViews.Verifit;

namespace Galmeria.Phoenix.GenieViews.FittingGraph.Clfs
{
    /// <summary>
    /// Subclasses must supply Source and CurveType. Source must be non-empty, or AddCurves throws
    /// as soon as there is input.
    /// </summary>
    public abstract class ClfsCurveFactory
    {
        private readonly string locale;
        private readonly GraphConfiguration configuration;
        /// <summary>
        /// Decides, per input level and UI curve type, whether a curve may be drawn. The virtual
        /// CanAddCurve(double) asks it.
        /// </summary>
        private readonly ICanAddCurve canAddCurve;
        /// <summary>
        /// These are the loudness groups for InputLevelMatches. A range level of 50 or 55 matches
        /// either soft key (Soft50, Soft55), 65 matches Avg65, and 75 or 80 match either loud key.
        /// </summary>
        private readonly double[] SoftLevels = {50, 55};
        private readonly double[] ModerateLevels = {65};
        private readonly double[] LoudLevels = {75, 80};
        
        private readonly double MPOLevel;

        protected ClfsCurveFactory(string locale, GraphConfiguration configuration, ICanAddCurve canAddCurve)
        {
            this.locale = locale;
            this.configuration = configuration;
            this.canAddCurve = canAddCurve;
        }

        public abstract VerifitSpectrumType[] Source { get; }

        public abstract UiCurveType CurveType { get; }

        /// <summary>
        /// Null or empty input returns an empty sequence before Source is checked. Otherwise curves
        /// are collected in input order.
        /// </summary>
        public virtual IEnumerable<Curve> GetCurves(VerifitMeasurementResult[] input, PhoenixRange selectedRange)
        {
            if (input.IsNullOrEmpty())
            {
                return Enumerable.Empty<Curve>();
            }

            var curves = new Collection<Curve>();
            AddCurves<VerifitMeasurementResult>(input, curves, selectedRange);

            return curves;
        }

        /// <summary>
        /// The defaults are: shown in the legend, no markers, and a label that includes the input
        /// level. Subclasses override these getters.
        /// </summary>
        protected virtual bool DisplayOnLegend { get; } = true;

        protected virtual bool DisplayMarkers { get; }

        /// <summary>
        /// When false, the label is only the localized curve type, as for the two MPO factories
        /// below.
        /// </summary>
        protected virtual bool InputLevelDependant { get; } = true;

        protected virtual bool CanAddCurve(double inputLevel)
        {
            return canAddCurve.CanAddCurve(inputLevel, CurveType);
        }

        /// <summary>
        /// True only when the configuration lists speech-mapping curves and at least one of them
        /// converts to this factory's CurveType. AddCurves uses the input-level overload instead.
        /// </summary>
        protected bool CanAddCurve()
        {
            return configuration.SpeechmappingCurves != null && configuration.SpeechmappingCurves.Any(c =>
                SpeechmappingCurveIdConverter.ToCurveTypes(c).Contains(CurveType));
        }

        /// <summary>
        /// Returns a function, so strings are looked up when the label is shown, not when the curve
        /// is built. The level key picks the resource, e.g. Soft55 selects
        /// String.FittingGraph.GraphInputLevel.Soft55.Label. The level text fills the input-level
        /// template, and that result plus the localized type fill the curve-label template.
        /// </summary>
        protected virtual Func<string> ResolveLabel(UiCurveType type, string level)
        {
            return () =>
            {
                var localizedType = PhoenixStringExtension.GetString($"String.FittingGraph.CurveLabel.{type}", locale);
                if (!InputLevelDependant)
                {
                    return localizedType;
                }

                var localizedInputLevel = PhoenixStringExtension.GetString(
                    $"String.FittingGraph.GraphInputLevel.{level}.Label");

                var inputLevelTemplate =
                    PhoenixStringExtension.GetString("String.FittingGraph.ToolTip.InputLevel.Format(InputLevel)");

                var inputLevel = string.Format(
                    CultureInfo.CurrentCulture,
                    inputLevelTemplate,
                    localizedInputLevel);

                var toolTipTemplate = PhoenixStringExtension.GetString(
                    "String.FittingGraph.CurveLabel.ResponseCurve.Format(CurveLabel.InputLevel)",
                    locale);

                return string.Format(
                    CultureInfo.CurrentCulture,
                    toolTipTemplate,
                    localizedType,
                    inputLevel);
            };
        }

        protected virtual Func<Point, string> ResolveToolTip(UiCurveType type, string level)
        {
            // The label is rebuilt on every call. It is joined with the point text, in SPL
            // decibels, through the CurveType.Point template.
            return point =>
            {
                var label = ResolveLabel(type, level)();
                var pointYPart = GetPointToolTip(point, "String.Common.Decibel.Spl");
                var template = PhoenixStringExtension.GetString("String.FittingGraph.ToolTip.CurveType.Format(CurveType.Point)", locale);
                return string.Format(CultureInfo.CurrentCulture, template, label, pointYPart);
            };
        }

        /// <summary>
        /// Y is rounded with Math.Round's default round-to-even rule before N0 formatting, so 64.5
        /// shows as 64 and 64.6 as 65. X goes through GetFrequencyString, which supplies a value
        /// and a unit. Without a unit key, the plain decibel string is used.
        /// </summary>
        protected virtual string GetPointToolTip(Point point, string pointYUnitKey = null)
        {
            var formatString = PhoenixStringExtension.GetBrandedString("String.NumberFormat.N0.Format(Value)");
            var pointYValue = System.Math.Round(point.Y).ToString(formatString, CultureInfo.CurrentCulture);
            
            var frequencyString = FrequencyExtensions.GetFrequencyString(point.X);
            var frequencyValue = frequencyString.Value;
            var frequencyUnit = frequencyString.Unit;

            const string pointToolTipFormat = "String.FittingGraph.ToolTip.Point.Format(Value.YUnit.Frequency.Unit)";
            var template = PhoenixStringExtension.GetString(pointToolTipFormat, locale);
            var yUnitKey = pointYUnitKey ?? "String.Common.Decibel";

            var pointYUnit = PhoenixStringExtension.GetString(yUnitKey, locale);

            return string.Format(CultureInfo.CurrentCulture,
                template,
                pointYValue,
                pointYUnit,
                frequencyValue,
                frequencyUnit);
        }

        /// <summary>
        /// Calls the input-level overload once per element of items. An empty items sequence yields
        /// true.
        /// </summary>
        protected bool CanAddCurve(double inputLevelValue, IEnumerable<VerifitSpectrumType> items)
        {
            return items.All(i => CanAddCurve(inputLevelValue));
        }

        /// <summary>
        /// Makes one point per frequency, in the spectrum's frequency order, each built by the
        /// overridable CreateGraphPoint.
        /// </summary>
        protected IEnumerable<GraphPoint> ToGraphPoints(VerifitSpectrum input)
        {
            var points = new List<GraphPoint>();

            foreach (var frequency in input.Spectrum.Frequencies)
            {
                GraphPoint point = CreateGraphPoint(input.Spectrum, frequency);
                points.Add(point);
            }

            return points;
        }
        
        /// <summary>
        /// Override this to change how a value at a frequency becomes a point. ToGraphPoints and
        /// AddClfsCurve both go through it.
        /// </summary>
        protected virtual GraphPoint CreateGraphPoint(Spectrum input, double frequency)
        {
            return new GraphPoint(frequency, input.GetValue(frequency));
        }

        /// <summary>
        /// These key arrays are rebuilt on each access. Level values are appended with default
        /// double formatting, so 50 gives Soft50 and 65 gives Avg65.
        /// </summary>
        private string[] MPOLevelsKeys
        {
            get
            {
                return new[] { "Mpo" }; 
            }
        }

        private string[] SoftLevelsKeys
        {
            get
            {
                return SoftLevels.Select(x => "Soft" + x).ToArray();
            }
        }

        private string[] ModerateLevelsKeys
        {
            get
            {
                return ModerateLevels.Select(x => "Avg" + x).ToArray();
            }
        }

        private string[] LoudLevelsKeys
        {
            get
            {
                return LoudLevels.Select(x => "Loud" + x).ToArray();
            }
        }

        /// <summary>
        /// True when the key belongs to a group and the range holds any level from that same group.
        /// For example, key Loud80 with range levels {75} matches, because 75 is a loud level. A
        /// null range or null level list gives false, and a key in no group falls through to false.
        /// </summary>
        private bool InputLevelMatches(PhoenixRange range, string inputLevelKey)
        {
            if (range == null || range.ZLevels == null)
            {
                return false;
            }

            if (MPOLevelsKeys.Contains(inputLevelKey) && range.ZLevels.Contains(MPOLevel))
            {
                return true;
            }

            if (range.ZLevels.Any(x =>
                    SoftLevelsKeys.Contains(inputLevelKey) && SoftLevels.Contains(x)))
            {
                return true;
            }

            if (range.ZLevels.Any(x =>
                    ModerateLevelsKeys.Contains(inputLevelKey) && ModerateLevels.Contains(x)))
            {
                return true;
            }

            if (range.ZLevels.Any(x =>
                    LoudLevelsKeys.Contains(inputLevelKey) && LoudLevels.Contains(x)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Throws InvalidOperationException when Source is null or empty. Only the first Source
        /// entry is compared with each measurement's spectrum type. The permission check depends
        /// only on the item's input level, converted from its key by ToValue, and runs once per
        /// matching spectrum.
        /// </summary>
        private void AddCurves<T>(IEnumerable<T> input, Collection<Curve> clfsCurves, PhoenixRange range) where T : VerifitMeasurementResult
        {
            if (Source.IsNullOrEmpty())
            {
                throw new System.InvalidOperationException("Not possible to add curves. Source curve is unknown");
            }

            foreach (var item in input)
            {
                // ToList copies Measurements into a new list before filtering.
                foreach (var measurementSpectrum in item.Measurements.ToList().Where(c => c.SpectrumType == Source[0]))
                {
                    if (CanAddCurve(item.InputLevelKey.ToValue()))
                    {
                        // The range is passed only when the level key is in the range's loudness
                        // group; otherwise the curve gets null.
                        AddClfsCurve(
                            measurementSpectrum,
                            InputLevelMatches(range, item.InputLevelKey) ? range : null,
                            clfsCurves,
                            item.InputLevelKey,
                            item.Slot,
                            item.Side);
                    }
                }
            }
        }

        /// <summary>
        /// Null or empty spectra are skipped, so no curve is added for them. Points are built per
        /// frequency as in ToGraphPoints. The curve takes the result's side and slot, with the slot
        /// stored as Z.
        /// </summary>
        private void AddClfsCurve(VerifitSpectrum measurementSpectrum,
            PhoenixRange range,
            Collection<Curve> clfsCurves,
            string levelKey,
            int slot,
            StrictSide side)
        {
            var spectrum = measurementSpectrum.Spectrum;
            if (spectrum == null || spectrum.IsEmpty())
            {
                return;
            }
            var points = new List<GraphPoint>();
            foreach (var frequency in spectrum.Frequencies)
            {
                GraphPoint point = CreateGraphPoint(spectrum, frequency);
                points.Add(point);
            }

            var labelFunction = ResolveLabel(CurveType, levelKey);
            // CurveType is stored on the curve as its enum name string.
            var curve = new Curve(points, range, ResolveToolTip(CurveType, levelKey), labelFunction)
            {
                DisplayOnLegend = DisplayOnLegend,
                CurveType = CurveType.ToString(),
                DisplayMarkers = DisplayMarkers,
                Side = side,
                Z = slot
            };

            clfsCurves.Add(curve);
        }
    }

    /// <summary>
    /// Draws the initial LTASS curve from the VSI spectrum. Its UI type is derived from that
    /// spectrum type by ToUiCurveType.
    /// </summary>
    public class InitialLtassCurveFactory : ClfsCurveFactory
    {
        private const VerifitSpectrumType SourceType = VerifitSpectrumType.VSI;
        public override VerifitSpectrumType[] Source { get; } = { SourceType };
        public override UiCurveType CurveType { get; } = SourceType.ToUiCurveType();

        public InitialLtassCurveFactory(string locale, GraphConfiguration configuration, ICanAddCurve canAddCurve)
            : base(locale, configuration, canAddCurve)
        {
        }
    }

    /// <summary>
    /// Derives from ClfsAreaCurveFactory and lists the VSI and ENV banana spectrum types as its
    /// Source.
    /// </summary>
    public class InitialSpeechBananaCurveFactory : ClfsAreaCurveFactory
    {
        public override VerifitSpectrumType[] Source { get; } =
            { VerifitSpectrumType.VSIBanana, VerifitSpectrumType.ENVBanana };

        public override UiCurveType CurveType { get; } = UiCurveType.InitialSpeechBanana;

        public InitialSpeechBananaCurveFactory(string locale, GraphConfiguration configuration,
            ICanAddCurve canAddCurve)
            : base(locale, configuration, canAddCurve)
        {
        }
    }

    /// <summary>
    /// Draws the measured MPO curve from VGMeasured spectra. Its labels leave out the input level.
    /// </summary>
    public class MpoMeasuredCurveFactory : ClfsCurveFactory
    {
        private const VerifitSpectrumType SourceType = VerifitSpectrumType.VGMeasured;
        public override VerifitSpectrumType[] Source { get; } = { SourceType };
        public override UiCurveType CurveType { get; } = SourceType.ToUiCurveType();

        public MpoMeasuredCurveFactory(string locale, GraphConfiguration configuration, ICanAddCurve canAddCurve) 
            : base(locale, configuration, canAddCurve) { }

        protected override bool InputLevelDependant { get; } = false;
    }

    /// <summary>
    /// Draws the MPO target from VGTarget spectra, with markers on. Its labels leave out the input
    /// level.
    /// </summary>
    public class MpoTargetCurveFactory : ClfsCurveFactory
    {
        private const VerifitSpectrumType SourceType = VerifitSpectrumType.VGTarget;
        public override VerifitSpectrumType[] Source { get; } = { SourceType };
        public override UiCurveType CurveType { get; } = SourceType.ToUiCurveType();

        protected override bool DisplayMarkers { get; } = true;

        public MpoTargetCurveFactory(string locale, GraphConfiguration configuration, ICanAddCurve canAddCurve) 
            : base(locale, configuration, canAddCurve) { }

        protected override bool InputLevelDependant { get; } = false;
    }

    /// <summary>
    /// Draws the target from REARTIG spectra, with markers on. Its labels keep the input level.
    /// </summary>
    public class TargetCurveFactory : ClfsCurveFactory
    {
        private const VerifitSpectrumType SourceType = VerifitSpectrumType.REARTIG;
        public override VerifitSpectrumType[] Source { get; } = { SourceType };
        public override UiCurveType CurveType { get; } = SourceType.ToUiCurveType();
        protected override bool DisplayMarkers { get; } = true;

        public TargetCurveFactory(string locale, GraphConfiguration configuration, ICanAddCurve canAddCurve) 
            : base(locale, configuration, canAddCurve) { }
    }

    /// <summary>
    /// Common base for the two UCL factories. It adds nothing to ClfsAudiogramCurveFactory.
    /// </summary>
    public abstract class UclCurveFactory : ClfsAudiogramCurveFactory
    {
        protected UclCurveFactory(string locale, GraphConfiguration configuration, ICanAddCurve canAddCurve)
            : base(locale, configuration, canAddCurve)
        {
        }
    }

    /// <summary>
    /// Reads REAR spectra. Its UI type is fixed rather than derived from the spectrum type.
    /// </summary>
    public class UclMeasuredCurveFactory : UclCurveFactory
    {
        public override VerifitSpectrumType[] Source { get; } = { VerifitSpectrumType.REAR };
        public override UiCurveType CurveType { get; } = UiCurveType.UclMeasured;

        public UclMeasuredCurveFactory(string locale, GraphConfiguration configuration, ICanAddCurve canAddCurve)
            : base(locale, configuration, canAddCurve)
        {
        }
    }

    /// <summary>
    /// Reads REIG spectra. Its UI type is fixed rather than derived from the spectrum type.
    /// </summary>
    public class UclPredictedCurveFactory : UclCurveFactory
    {
        public override VerifitSpectrumType[] Source { get; } = { VerifitSpectrumType.REIG };
        public override UiCurveType CurveType { get; } = UiCurveType.UclPredicted;

        public UclPredictedCurveFactory(string locale, GraphConfiguration configuration, ICanAddCurve canAddCurve)
            : base(locale, configuration, canAddCurve)
        {
        }
    }

    /// <summary>
    /// Draws the verification LTASS curve from REAR85 spectra, deriving the UI type from that
    /// spectrum type.
    /// </summary>
    public class VerificationLtassCurveFactory : ClfsCurveFactory
    {
        private const VerifitSpectrumType SourceType = VerifitSpectrumType.REAR85;
        public override VerifitSpectrumType[] Source { get; } = { SourceType };
        public override UiCurveType CurveType { get; } = SourceType.ToUiCurveType();

        public VerificationLtassCurveFactory(string locale, GraphConfiguration configuration, ICanAddCurve canAddCurve)
            : base(locale, configuration, canAddCurve)
        {
        }
    }

    /// <summary>
    /// Lists two REAR banana spectrum types as its Source, for the verification speech banana area.
    /// </summary>
    public class VerificationSpeechBananaCurveFactory : ClfsAreaCurveFactory
    {
        public override VerifitSpectrumType[] Source { get; } =
            { VerifitSpectrumType.REARBanana, VerifitSpectrumType.REARBanana2 };

        public override UiCurveType CurveType { get; } = UiCurveType.VerificationSpeechBanana;

        public VerificationSpeechBananaCurveFactory(string localce, GraphConfiguration configuration,
            ICanAddCurve canAddCurve)
            : base(localce, configuration, canAddCurve)
        {
        }
    }
}
