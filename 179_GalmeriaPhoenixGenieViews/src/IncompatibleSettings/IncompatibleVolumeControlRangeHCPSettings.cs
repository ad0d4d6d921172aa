/*
 * Handles the volume control range in dB conflict. The base class supplies the trimmers, and this
 * class narrows them: plain trimmers down to the Technical VolumeControlStepSizeTechnical one, and
 * matrix trimmers down to the VolumeControl VolumeControlRangeHCP one. It also formats a matrix
 * value as two signed dB numbers inside a localized template. Mode and Incompatibility both report
 * VolumeControlRangeHCP. The class is exported under two interfaces as a non-singleton, so each
 * import gets a fresh instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.IncompatibleSettings
{
    /// <summary>
    /// Represents the volume control range in dB HCP incompatible settings block and its main value hanlding functionality.
    /// </summary>
    [Export(typeof(IIncompatibleSettingsHandler), typeof(ICanHandleTrimmerConflict), IsSingleton = false)]
    public class IncompatibleVolumeControlRangeHCPSettings : IncompatibleProgramSettingsBase
    {
        [ImportingConstructor]
        public IncompatibleVolumeControlRangeHCPSettings(
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISortingService> sortingService,
            Lazy<IPhoenixStringResolver> phoenixStringResolver,
            Lazy<IProgramInfoProvider> programInfoProvider)
            : base(trimmerManager, programManager, sortingService, phoenixStringResolver, programInfoProvider)
        {
        }

        public override Incompatibility Mode => Incompatibility.VolumeControlRangeHCP;

        /// <summary>
        /// A null input passes through as null; otherwise a new array keeps input order and holds
        /// only trimmers whose section and element path parts both match, so it is empty when none
        /// match.
        /// </summary>
        protected override Trimmer[] FilterTrimmers(Trimmer[] trimmers)
        {
            if (trimmers == null)
            {
                return null;
            }

            var filteredTrimmers = new List<Trimmer>();
            foreach (var trimmer in trimmers)
            {
                string parentCategory = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Section);
                string trimmerId = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Element);
                if (parentCategory == "Technical" && trimmerId == "VolumeControlStepSizeTechnical")
                {
                    filteredTrimmers.Add(trimmer);
                }
            }

            return filteredTrimmers.ToArray();
        }

        /// <summary>
        /// Same rule as FilterTrimmers, but it matches the VolumeControl section and the
        /// VolumeControlRangeHCP element.
        /// </summary>
        protected override MatrixTrimmer[] FilterMatrixTrimmers(MatrixTrimmer[] trimmers)
        {
            if (trimmers == null)
            {
                return null;
            }

            var filteredTrimmers = new List<MatrixTrimmer>();
            foreach (var trimmer in trimmers)
            {
                string parentCategory = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Section);
                string trimmerId = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Element);
                if (parentCategory == "VolumeControl" && trimmerId == "VolumeControlRangeHCP")
                {
                    filteredTrimmers.Add(trimmer);
                }
            }

            return filteredTrimmers.ToArray();
        }

        protected override string GetMatrixTrimmerValue(MatrixTrimmer trimmer)
        {
            // The template is resolved by key on each call and must hold two placeholders, filled
            // with the two formatted values.
            string dbFormat = PhoenixStringResolver.Value.GetString("String.IncompatibleSettings.TwoValueInDbShort.Format(Value1.Value2)");
            // Expects the first row to hold at least two values; "+0.0;-#.0" gives 3 as "+3.0", 0
            // as "+0.0" and -2.5 as "-2.5", while -0.5 becomes "-.5" because # drops the leading
            // zero; the invariant culture keeps a point as the decimal mark.
            string firstValue = trimmer.Value[0][0].ToString("+0.0;-#.0", CultureInfo.InvariantCulture);
            string secondValue = trimmer.Value[0][1].ToString("+0.0;-#.0", CultureInfo.InvariantCulture);
            return string.Format(CultureInfo.InvariantCulture, dbFormat, firstValue, secondValue);
        }

        /// <summary>
        /// Reports the same value as Mode.
        /// </summary>
        public override Incompatibility Incompatibility => Incompatibility.VolumeControlRangeHCP;
    }
}
