using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using System.Collections.ObjectModel;
using System.Linq;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration;
using Prism.Mvvm;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.ExternalMeasurement.AutoFit.ProbeGuide
{
    /// <summary>
    /// View Model for the AutoFit probe guide
    /// </summary>
    [Export(typeof(AutoFitProbeGuideGenieViewModel), IsSingleton = false)]
    public class AutoFitProbeGuideGenieViewModel : AutoFitProbeGuideViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AutoFitProbeGuideGenieViewModel" /> class
        /// </summary>
        /// <param name="viewModelSupport">Viewmodel support instance</param>
        /// <param name="autoFitManager">The autofit manager instance</param>
        /// <param name="autoFitPreferenceManager">Preference manager</param>
        /// <param name="moduleResolver">Module resolver</param>
        /// <param name="selectionSupport">provides access to the selection</param>
        /// <param name="knowConnectedSides">provides access to the TACoupling for <see cref="StrictSide" /></param>
        /// <param name="remProcedureProvider">Provider for the chosen REM procedure</param>
        /// <param name="usageLogging">usage logging instance</param>
        [ImportingConstructor]
        public AutoFitProbeGuideGenieViewModel(
            IViewModelSupport viewModelSupport,
            Lazy<IAutoFitManager> autoFitManager,
            Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager,
            Lazy<IAutoFitModuleResolver> moduleResolver,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IKnowConnectedSides> knowConnectedSides,
            Lazy<IAutoFitRemProcedureProvider> remProcedureProvider,
            Lazy<IAutoFitUsageLogging> usageLogging
            )
            : base(
                viewModelSupport,
                autoFitManager,
                autoFitPreferenceManager,
                moduleResolver,
                selectionSupport,
                knowConnectedSides,
                remProcedureProvider,
                usageLogging
            )
        {
        }

        /// <summary>
        /// These keys always use the ZENTATRA resources, whatever the feature toggle says, unlike the
        /// instructions below.
        /// </summary>
        protected override string StartCommandLabelKey => "String.ZENTATRA.AutoFit.ProbeGuide.Button.Start";

        /// <inheritdoc />
        protected override string StopCommandLabelKey => "String.ZENTATRA.AutoFit.ProbeGuide.Button.Stop";

        protected override ObservableCollection<string> GetInstructions()
        {
            // The ".ZENTATRA" infix goes right after "String", e.g.
            // "String.ZENTATRA.AutoFit.ProbeGuide.Instruction.Point1"; without the toggle, the key is
            // "String.AutoFit.ProbeGuide.Instruction.Point1".
            var zentatra = this.IsFeatureEnabled(FeatureName.ZENTATRAFrontEnd) ? ".ZENTATRA" : string.Empty;

            // Exactly six instruction points are read, with keys numbered 1 to 6 (the index plus
            // one). A new point needs both a resource and a change to this count.
            return new ObservableCollection<string>(Enumerable.Range(0, 6).Select(i => phoenixStringResolver.Value.GetString($"String{zentatra}.AutoFit.ProbeGuide.Instruction.Point{i + 1}")));
        }
    }
}
