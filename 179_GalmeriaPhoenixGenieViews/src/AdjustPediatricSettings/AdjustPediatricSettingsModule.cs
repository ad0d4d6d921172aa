/*
 * Registers the pediatric-settings dialog and a command that runs when the session's child age
 * group has changed. The command compares current and prescribed trimmer values and asks for
 * confirmation of the differences. The FineTuningAssistant toggle picks which of two views is
 * bound to the shared view model under one view name. Control runs from
 * ExecuteCheckChildAgeGroupHasChanged through GetSuggestedChanges, which uses GetQueries to pick
 * trimmer paths per program slot and GetTrimmerValue to blank read-only values. The resulting data
 * items are initialized and then handed to the confirmation service. Services are Lazy and are
 * resolved only when first used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.AdjustPediatricSettings
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class AdjustPediatricSettingsModule : Module
    {
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<ISessionManager> sessionManager;
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<INoiseSuppressionSupport> noiseSuppressionSupport;
        private readonly Lazy<ISelectionSupport> selectionSupport;

        [ImportingConstructor]
        public AdjustPediatricSettingsModule(IModuleSupport moduleSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISessionManager> sessionManager,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IProgramManager> programManager,
            Lazy<IPhoenixStringResolver> stringResolver,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<IProgramInfoProvider> programInfoProvider,
            Lazy<IConfirmationService> confirmationService,
            Lazy<INoiseSuppressionSupport> noiseSuppressionSupport,
            Lazy<ISelectionSupport> selectionSupport)
            : base(moduleSupport)
        {
            this.fittingSupport = fittingSupport;
            this.sessionManager = sessionManager;
            this.trimmerManager = trimmerManager;
            this.programManager = programManager;
            this.stringResolver = stringResolver;
            this.clinicalDataManager = clinicalDataManager;
            this.programInfoProvider = programInfoProvider;
            this.confirmationService = confirmationService;
            this.noiseSuppressionSupport = noiseSuppressionSupport;
            this.selectionSupport = selectionSupport;
        }

        public override void Initialize()
        {
            // Both branches register under the same view name and region, so callers such as
            // RequestConfirmation need not know which view variant is active.
            if (IsFeatureEnabled(FeatureName.FineTuningAssistant))
            {
                RegisterViewFactory<AdjustPediatricSettingsView, AdjustPediatricSettingsViewModel>("AdjustPediatricSettingsView", "ModalDialogRegion");
            }
            else
            {
                RegisterViewFactory<AdjustPediatricSettingsOldView, AdjustPediatricSettingsViewModel>("AdjustPediatricSettingsView", "ModalDialogRegion");
            }

            // The can-execute predicate always returns true, so whether anything happens is
            // decided inside the handler.
            RegisterCommand(new PhoenixCommand(ExecuteCheckChildAgeGroupHasChanged, x => true) { Id = "CheckChildAgeGroupHasChangedCommand" });
        }

        internal void ExecuteCheckChildAgeGroupHasChanged(object obj)
        {
            var sessionId = fittingSupport.Value.SessionId;
            var summary = sessionManager.Value.GetSessionSummary(sessionId);

            // Nothing happens unless the session has fitting data and reports a changed child age
            // group. A missing pediatric client also ends the check, and the view model relies on
            // that because its InitializeAge reads the client without a null check.
            if (summary.HasFittingData && summary.ChildAgeGroupChanged)
            {
                var clinicalData = clinicalDataManager.Value.GetPediatricClient(sessionId);
                if (clinicalData == null)
                {
                    return;
                }

                var suggestedChanges = GetSuggestedChanges();
                if (suggestedChanges.Any())
                {
                    // Items must be initialized here because their Header and value strings stay
                    // null until Initialize runs. The list is passed as state under the dialog's
                    // view name, and AdjustPediatricSettingsViewModel.Initialize rejects anything
                    // that is not a List<AdjustPediatricDataItem>.
                    suggestedChanges.ForEach(c => c.Initialize());
                    confirmationService.Value.RequestConfirmation("AdjustPediatricSettingsView", null, suggestedChanges);
                }
            }
        }

        /// <summary>
        /// A trimmer becomes a row only when three things hold: a prescribed trimmer with the same
        /// path exists, its value differs from the current one, and at least one of the two is
        /// writable. For a read-only side GetTrimmerValue gives null, which the data item shows as
        /// the not-available label.
        /// </summary>
        internal List<AdjustPediatricDataItem> GetSuggestedChanges()
        {
            var defaultOverrideSettings = new List<AdjustPediatricDataItem>();

            var sessionId = fittingSupport.Value.SessionId;

            var queries = GetQueries();
            // Paths from all queries are merged, so current and prescribed trimmers are each
            // fetched in one call for the same path set.
            var paths = queries.SelectMany(q => trimmerManager.Value.QueryTrimmerPaths(sessionId, q)).ToArray();
            var getTrimmers = trimmerManager.Value.GetTrimmers(sessionId, paths);
            var prescribedTrimmers = trimmerManager.Value.GetPrescribedTrimmers(sessionId, paths);

            foreach (var trimmer in getTrimmers)
            {
                // Matching is a linear search per trimmer, so the loop costs the current count
                // times the prescribed count.
                var prescribedTrimmer = prescribedTrimmers.FirstOrDefault(v => v.Path.Equals(trimmer.Path));
                if (prescribedTrimmer == null || trimmer.Value.Equals(prescribedTrimmer.Value))
                {
                    continue;
                }

                if (trimmer.IsReadOnly && prescribedTrimmer.IsReadOnly)
                {
                    continue;
                }

                var suggestedPediatricDefaultSetting = new SuggestedPediatricDefaultSetting();
                suggestedPediatricDefaultSetting.TrimmerName = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Item);
                suggestedPediatricDefaultSetting.TrimmerValue = GetTrimmerValue(trimmer);
                suggestedPediatricDefaultSetting.TrimmerNewValue = GetTrimmerValue(prescribedTrimmer);
                // Enum.Parse throws if the program part of the path is not a ProgramSlot member
                // name or number.
                suggestedPediatricDefaultSetting.Slot = (ProgramSlot)Enum.Parse(typeof(ProgramSlot), TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Program));

                // Only the NoiseSuppression feature gets the specialized item; BinauralProcessing
                // rows and any other feature use the base key scheme.
                var dataItem = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Feature) == "NoiseSuppression"
                    ? new AdjustPediatricNoiseSuppressionDataItem(suggestedPediatricDefaultSetting, stringResolver.Value, programInfoProvider.Value, noiseSuppressionSupport.Value,
                        selectionSupport.Value.IsSelectedHiGenerationOrLater(new Version(7, 0)))
                    : new AdjustPediatricDataItem(suggestedPediatricDefaultSetting, stringResolver.Value, programInfoProvider.Value);

                defaultOverrideSettings.Add(dataItem);
            }

            return defaultOverrideSettings;
        }

        /// <summary>
        /// Each current program slot adds one BinauralNoiseManagement query, plus five
        /// NoiseSuppression queries when the slot has a microphone. For example, two slots with one
        /// microphone-enabled slot give 1 + 1 + 5 = 7 queries.
        /// </summary>
        private string[] GetQueries()
        {
            var queries = new List<string>();

            foreach (var slot in ProgramManagerHelper.GetCurrentProgramsSlots(programManager.Value, fittingSupport.Value.SessionId))
            {
                queries.Add(TrimmerPathHelper.Create(null, null, slot, "BinauralProcessing", "BinauralNoiseManagement"));

                if (programInfoProvider.Value.IsMicrophoneAvailableInProgram(fittingSupport.Value.SessionId, slot))
                {
                    queries.AddRange(new[]
                    {
                        TrimmerPathHelper.Create(null, null, slot, "NoiseSuppression", "BeamFormerPattern"),
                        TrimmerPathHelper.Create(null, null, slot, "NoiseSuppression", "BeamFormerAndNoiseReductionTransition"),
                        TrimmerPathHelper.Create(null, null, slot, "NoiseSuppression", "NoiseManagement"),
                        TrimmerPathHelper.Create(null, null, slot, "NoiseSuppression", "NoiseReductionAttenuationInSimple"),
                        TrimmerPathHelper.Create(null, null, slot, "NoiseSuppression", "NoiseReductionAttenuationInComplex")
                    });
                }
            }

            return queries.ToArray();
        }

        private string GetTrimmerValue(Trimmer trimmer)
        {
            // Read-only trimmers report null, so the row shows the not-available label rather than
            // their stored value.
            return trimmer.IsReadOnly ? null : trimmer.Value;
        }
    }
}
