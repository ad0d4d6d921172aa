/*
 * Extends the base instrument selection view model with handling for the "HIPC.Style.NONE.CROS"
 * style and with a grouped family list. Choosing that none style on one side marks CROS reception
 * for the opposite side. ConfirmClosing writes that choice to the CROS support service per session
 * and side, and GetExtendedNoneStyle reads it back crosswise. UpdateCROSSelection runs after side
 * initialization and after each selection change in this session. It enables or disables the CROS
 * style on the opposite side from what the chosen instrument and family support. Family commands
 * are grouped into expandable items, and each group's SelectedItem is resynchronized after every
 * check-state change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.ApplicationService.ConfigurationSettingsInterface;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingServiceInterface;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Application.ApplicationCore;
// using Galmeria.Phoenix.Application.RemoteAssistance.Interface;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.GenieViews.InstrumentSelection
{
    [Export]
    public class InstrumentSelectionGenieViewModel : InstrumentSelectionViewModel
    {
        /// <summary>
        /// Kept here as well as passed to base, so this class can query CROS support and store and
        /// read CROS reception keyed by session id and side.
        /// </summary>
        private readonly Lazy<ICROSSupport> crosSupport;

        [ImportingConstructor]
        public InstrumentSelectionGenieViewModel(
            Lazy<ISessionManager> sessionManager,
            Lazy<IAcousticsManager> acousticsManager,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
            Lazy<IConfirmationService> confirmationService,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IUsageLogger> usageLogger,
            Lazy<ISortingService> sortingService,
            Lazy<ITransferSettingsUsageLogger> transferSettingsUsageLogger,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceSession,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IInstrumentHazardsWarningProcessor> instrumentHazardsWarningProcessor,
             Lazy<IFittingSupport> fittingSupport,
             Lazy<ISelectionSupport> selectionSupport,
            IInSituWarningManager inSituWarningManager,
            Lazy<IConfigurationManagerSupport> configurationManagerSupport,
            IViewModelSupport viewModelSupport,
            Lazy<ITransferSettingsReportDataCollector> transferSettingsReportDataCollector,
            Lazy<IAllowClosingOneWindowEntertainmentStep> allowClosingOneWindowEntertainmentStep,
            Lazy<IConnectManager> connectManager,
            Lazy<INotificationService> notificationService,
            Lazy<IQueryVariabilityModel> variabilityModel,
            Lazy<ICROSSupport> crosSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<InstrumentSelectionViewModel>> logging = null)
            : base(sessionManager, acousticsManager, instrumentSelectionManager, instrumentSelectionSupport,
                confirmationService, preferenceManager, usageLogger, sortingService, transferSettingsUsageLogger, clinicalDataManager,
                transferSettingsSourceSession, temporarySessionManager, instrumentHazardsWarningProcessor, viewModelSupport, fittingSupport, selectionSupport,
                inSituWarningManager, configurationManagerSupport, transferSettingsReportDataCollector, allowClosingOneWindowEntertainmentStep, connectManager, notificationService, variabilityModel, crosSupport, logging?.Value)
        {
            this.crosSupport = crosSupport;
        }

        /// <summary>
        /// With the toggle on, the family name is hidden for both none styles; with it off, only
        /// for the CROS none style. A null SelectedStyle makes the comparisons true, so the name is
        /// shown when no style is chosen.
        /// </summary>
        public override bool ShowFamilyNameLeft => IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.FittingInitialDataImprovement_1_2_Parallelization) ?
            Left.SelectedStyle?.StyleId != "HIPC.Style.NONE" && Left.SelectedStyle?.StyleId != "HIPC.Style.NONE.CROS" :
            Left.SelectedStyle?.StyleId != "HIPC.Style.NONE.CROS";

        public override bool ShowFamilyNameRight => IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.FittingInitialDataImprovement_1_2_Parallelization) ?
            Right.SelectedStyle?.StyleId != "HIPC.Style.NONE" && Right.SelectedStyle?.StyleId != "HIPC.Style.NONE.CROS" :
            Right.SelectedStyle?.StyleId != "HIPC.Style.NONE.CROS";

        /// <summary>
        /// This is true only when the side's style id equals the CROS none style exactly. A missing
        /// style yields false.
        /// </summary>
        public override bool ShowCrosIndicatorLeft => Left.SelectedStyle?.StyleId == "HIPC.Style.NONE.CROS";

        public override bool ShowCrosIndicatorRight => Right.SelectedStyle?.StyleId == "HIPC.Style.NONE.CROS";

        /// <summary>
        /// For each side that has an instrument, stores whether the opposite side chose the CROS
        /// none style. For example, Left has an instrument and Right has the CROS style, so it
        /// records (Left, true). This write happens before base.ConfirmClosing, so it is stored
        /// whatever the base returns.
        /// </summary>
        public override bool ConfirmClosing(string[] statesToEnter)
        {
            // If neither side's style list contains the CROS style, nothing is written.
            if (CrosInStyleList())
            {
                foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
                {
                    GetSelections(side, out var thisSelection, out var otherSelection);

                    // For a side without an instrument, nothing is written, so any value stored
                    // earlier for that side stays as it was.
                    if (thisSelection?.SelectedInstrument != null)
                    {
                        var crosChecked = otherSelection.SelectedStyle?.StyleId == "HIPC.Style.NONE.CROS";
                        crosSupport.Value.SetCROSReception(FittingSupport.Value.SessionId, side, crosChecked);
                    }
                }
            }

            return base.ConfirmClosing(statesToEnter);
        }

        /// <summary>
        /// Starts from the base none styles, treating a null result as none. It then appends the
        /// CROS none style when the family or either side's instrument supports CROS. The result
        /// can be an empty array.
        /// </summary>
        protected override string[] GetExtendedNoneStylesForFamily(string family, Sideable<InstrumentKey> instruments)
        {
            List<string> extendedNoneStylesForFamily = new List<string>();
            string[] another = base.GetExtendedNoneStylesForFamily(family, instruments);
            if(another is not null)
                extendedNoneStylesForFamily.AddRange(another);

            if (FamilyOrInstrumentSupportsCROS(family, instruments))
                extendedNoneStylesForFamily.Add("HIPC.Style.NONE.CROS");

            return extendedNoneStylesForFamily.ToArray();
        }

        /// <inheritdoc/>
        protected override void OnNoneSelectedInstrument(object sender, EventArgs<StrictSide> e)
        {
            // Inform business tier that product was removed to reset parameters.
            GetSelections(e.Value, out var mySelection, out var otherSelection);

            // Processes updates and publishes event informing the business tier that one product has been removed.
            string style = mySelection.SelectedStyle?.StyleId;
            // The event is published before the other side is adjusted and before the base handler
            // runs.
            PublishEvent(new SelectionChangedToNoneEvent()
            {
                FittingSessionId = FittingSupport.Value.SessionId,
                StyleId = style,
                Family = SelectedFamily,
                Side = mySelection.Side
            });

            // This applies only when the other side's family is active. Choosing plain none here
            // enables CROS there, and choosing CROS none here disables it there. Any other style
            // leaves the other side's CROS availability unchanged.
            if (otherSelection.IsFamilyActive)
            {
                // Update CROS availability
                if (style == "HIPC.Style.NONE")
                    otherSelection.EnableStyle("HIPC.Style.NONE.CROS", true);
                else if (style == "HIPC.Style.NONE.CROS")
                    otherSelection.EnableStyle("HIPC.Style.NONE.CROS", false);
            }

            base.OnNoneSelectedInstrument(sender, e);
        }

        /// <inheritdoc />
        protected override void PostSideInitialize()
        {
            // Base setup runs first so both sides exist. The CROS update comes next, and
            // UpdatePropertiesChanged runs last so it follows any adjusted styles.
            base.PostSideInitialize();
            UpdateCROSSelection();
            UpdatePropertiesChanged();
        }

        /// <inheritdoc />
        protected override void OnSelectionChanged(SelectionChangedEvent e)
        {
            // Null events and events for other fitting sessions are dropped before the base sees
            // them, so no CROS update happens for them either.
            if (e is null || e.FittingSessionId != FittingSupport.Value.SessionId) return; // Ignore message if not for me

            base.OnSelectionChanged(e);
            UpdateCROSSelection();
            UpdatePropertiesChanged();
        }

        /// <inheritdoc />
        protected override void HandleSelectedInstrumentChanged(EventArgs<StrictSide> e)
        {
            base.HandleSelectedInstrumentChanged(e);
            UpdatePropertiesChanged();
        }

        /// <summary>
        /// The mapping is crosswise. Reception stored for Right gives Left the CROS style, matching
        /// ConfirmClosing, which stores under the instrument side. For example, Right has the
        /// instrument and Left chose CROS, so (Right, true) was stored and Left = CROS style. A
        /// side with no reception gets null.
        /// </summary>
        protected override Sideable<string> GetExtendedNoneStyle()
        {
            return new Sideable<string>
            {
                Left = crosSupport.Value.GetCROSReception(FittingSupport.Value.SessionId, StrictSide.Right) ? "HIPC.Style.NONE.CROS" : null,
                Right = crosSupport.Value.GetCROSReception(FittingSupport.Value.SessionId, StrictSide.Left) ? "HIPC.Style.NONE.CROS" : null
            };
        }

        /// <inheritdoc />
        protected override void FillFamilyItems(List<UIDataItem> familyItems, ProductFamily[] productFamilies)
        {
            List<UIDataItem> collectedFamilyItems = new List<UIDataItem>();

            // Families are sorted under the key "Instrument.Families" by the name of their first
            // subfamily. GroupBy keeps groups in order of first appearance, and items within each
            // group stay in sorted order.
            var sortedFamilyGroups = SortingService.Value.Sort("Instrument.Families", productFamilies, f => f.SubFamilies.FirstOrDefault()?.Name).GroupBy(p => p.Group).Select(grp => grp.ToList()).ToList();

            foreach (var familyGroup in sortedFamilyGroups)
            {
                // Groups with a null or empty Group name are skipped, so their subfamilies get no
                // command.
                if (string.IsNullOrEmpty(familyGroup?.FirstOrDefault()?.Group))
                    continue;
                
                // Each group starts collapsed. Its resource keys are built from the group name; a
                // group named "Premium" would get "String.Premium.Label" and
                // "String.Premium.Description".
                HierarchicalUIData group = new HierarchicalUIData
                {
                    Id = familyGroup.FirstOrDefault()?.Group,
                    IsExpandable = true,
                    IsExpanded = false,
                    LabelKey = "String." + familyGroup.FirstOrDefault()?.Group + ".Label",
                    DescriptionKey = "String." + familyGroup.FirstOrDefault()?.Group + ".Description"
                };

                List<UICommand> subFamilyItems = new List<UICommand>();
                foreach (var family in familyGroup)
                {
                    if (family.SubFamilies is not null)
                    {
                        foreach (var subFamily in family.SubFamilies)
                        {
                            // Each iteration of foreach has its own subFamily variable, so each
                            // command selects its own subfamily. The command can always execute.
                            subFamilyItems.Add(new UICommand(() => ExecuteSelectFamily(subFamily), () => true, () => true)
                                {
                                    Id = FamilyCommandId(subFamily),
                                    LabelKey = FamilyLabel(subFamily),
                                    DescriptionKey = "String." + FamilyCommandId(subFamily) + ".Description",
                                }
                            );
                        }
                    }
                }

                group.Items.AddRange(subFamilyItems);
                collectedFamilyItems.Add(group);
            }
            // Groups are appended after any items already in familyItems; the list is not cleared
            // here.
            familyItems.AddRange(collectedFamilyItems);
        }

        /// <summary>
        /// After the base picks SelectedFamily, only groups containing that family's command are
        /// expanded and asked to come into view. All other groups collapse.
        /// </summary>
        protected override void InitializeSelectedFamily(Sideable<InstrumentKey> instruments, FamilyKey familyOverride)
        {
            base.InitializeSelectedFamily(instruments, familyOverride);
            var familiesWithIdList = FamiliesList.Items.OfType<HierarchicalUIData>();

            foreach (HierarchicalUIData family in familiesWithIdList)
            {
                // Open element that is marked for select as default family, to show which one is selected
                if (family.Items.FirstOrDefault(x => string.CompareOrdinal(x.Id, FamilyCommandId(SelectedFamily)) == 0) != null)
                {
                    if (!family.IsExpanded) family.IsExpanded = true;
                    family.BringIntoView = true;
                }
                else
                {
                    family.IsExpanded = false;
                }
            }
            UpdateSelectedItem();
        }

        /// <summary>
        /// Checks the matching command in every group without unchecking the others; clearing is
        /// done by UpdateFamiliesCheckState.
        /// </summary>
        protected override void SetFamilyToChecked(FamilyKey familyToSelect)
        {
            var familiesWithIdList = FamiliesList.Items.OfType<HierarchicalUIData>();

            foreach (HierarchicalUIData family in familiesWithIdList)
            {
                // The cast relies on group items being UICommand instances, as FillFamilyItems
                // creates them.
                var item = (UICommand)family.Items.FirstOrDefault(x => string.CompareOrdinal(x.Id, FamilyCommandId(familyToSelect)) == 0);
                if (item is not null)
                    item.IsChecked = true;
            }
            UpdateSelectedItem();
        }

        protected override void UpdateFamiliesCheckState(FamilyKey value)
        {
            // A null family clears every check mark in every group.
            if (value == null)
            {
                foreach (HierarchicalUIData family in FamiliesList.Items.OfType<HierarchicalUIData>())
                {
                    foreach (UICommand item in family.Items)
                    {
                        item.IsChecked = false;
                    }
                }
                UpdateSelectedItem();
                return;
            }

            var familyId = FamilyCommandId(value);
            foreach (HierarchicalUIData family in FamiliesList.Items.OfType<HierarchicalUIData>())
            {
                foreach (UICommand item in family.Items)
                {
                    // The id comparison is ordinal and case-sensitive. Exactly the matching
                    // commands end up checked, and all others are unchecked.
                    item.IsChecked = string.CompareOrdinal(item.Id, familyId) == 0;
                }
            }
            UpdateSelectedItem();
        }

        /// <summary>
        /// Does nothing unless either side's style list contains the CROS style.
        /// </summary>
        public void UpdateCROSSelection()
        {
            if (CrosInStyleList())
            {
                foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
                {
                    UpdateCROSSelectionSide(side);
                }
            }
        }

        /// <summary>
        /// Decides CROS availability on the opposite side from this side's instrument. For example,
        /// Left has an instrument and Right has none: availability depends only on
        /// InstrumentSupportsCROS. If CROS is available and reception was stored for Left, Right is
        /// switched to the CROS style.
        /// </summary>
        private void UpdateCROSSelectionSide(StrictSide side)
        {
            GetSelections(side, out var thisSelection, out var otherSelection);
            InstrumentKey thisInstrument = thisSelection.SelectedInstrument;

            if (thisInstrument != null)
            {
                // Both instruments are placed by side so HasBoth can tell whether a two-instrument
                // fitting is in progress.
                var instruments = new Sideable<InstrumentKey>();
                instruments.Assign(side, thisSelection.SelectedInstrument);
                instruments.Assign(side.Flip(), otherSelection.SelectedInstrument);

                //Sets CROS button available if instrument supports CROS
                bool crosEnabled =
                    instruments.HasBoth()
                        ? FamilyAndInstrumentSupportsCROS(thisInstrument)
                        : crosSupport.Value.InstrumentSupportsCROS(thisInstrument.InstrumentId);
                
                otherSelection.EnableStyle("HIPC.Style.NONE.CROS", crosEnabled);

                if (crosEnabled)
                {
                    // Set CROS style if CROS was marked for selection and no instrument has been selected at the other side.
                    if (otherSelection.SelectedInstrument == null && crosSupport.Value.GetCROSReception(FittingSupport.Value.SessionId, side))
                        otherSelection.SetStyleSelection("HIPC.Style.NONE.CROS");
                }
                else if (otherSelection.SelectedStyle?.StyleId == "HIPC.Style.NONE.CROS")
                {
                    // If CROS is no longer available but the other side still shows the CROS
                    // style, that side's style selection is reset.
                    otherSelection.ResetStyleSelection();
                }
            }
            else if (thisSelection.SelectedStyle?.StyleId == "HIPC.Style.NONE.CROS")
            {
                // Disables CROS on NONE if no instrument is select in style list
                otherSelection.EnableStyle("HIPC.Style.NONE.CROS", false);
            }
        }
        
        /// <summary>
        /// Returns the Left or Right property for the given side as the first output and the
        /// flipped side's property as the second.
        /// </summary>
        private void GetSelections(StrictSide thisSide,
            out InstrumentSelectionSide thisSelection,
            out InstrumentSelectionSide otherSelection)
        {
            var otherSide = thisSide.Flip();
            var sides = new Sideable<InstrumentSelectionSide>
            {
                Left = Left,
                Right = Right
            };
            
            thisSelection = sides.Value(thisSide);
            otherSelection = sides.Value(otherSide);
        }
        
        /// <summary>
        /// Instrument ids are passed as HipcConfiguration values per side. A null instruments value
        /// or a missing side becomes null.
        /// </summary>
        private bool FamilyOrInstrumentSupportsCROS(string family, Sideable<InstrumentKey> instruments)
        {
            var hipcs = new Sideable<HipcConfiguration>()
            {
                Left = instruments?.Left?.InstrumentId,
                Right = instruments?.Right?.InstrumentId
            };
            
            return crosSupport.Value.FamilyOrInstrumentSupportsCros(family, hipcs);
        }
        
        /// <summary>
        /// If selectedFamilyName is empty, the method will identify the selected family
        /// </summary>
        private bool FamilyAndInstrumentSupportsCROS(InstrumentKey instrument, string selectedFamilyName = null)
        {
            if (instrument is null)
            {
                return false;
            }
            
            // The only caller here passes no family name, so the currently selected family's name
            // is used.
            if (string.IsNullOrEmpty(selectedFamilyName))
            {
                selectedFamilyName = SelectedFamily?.Name;
            }
            
            var version = instrument?.InstrumentId?.ReleasePackageVersionFull();
            // An instrument without a full release package version is treated as not supporting
            // CROS.
            if (version == null)
            {
                return false;
            }

            // The family check uses the instrument's version; only if it passes is the instrument
            // itself checked.
            if (crosSupport.Value.FamilySupportsCROS(selectedFamilyName, version))
            {
                return crosSupport.Value.InstrumentSupportsCROS(instrument?.InstrumentId);
            }

            return false;
        }

        /// <summary>
        /// Is at least our Cros style
        /// </summary>
        /// <returns>true if viewmodel knows of CROS Style otherwise false</returns>
        private bool CrosInStyleList()
        {
            return Left.Styles.Any(s => s.StyleId == "HIPC.Style.NONE.CROS") ||
                   Right.Styles.Any(s => s.StyleId == "HIPC.Style.NONE.CROS");
        }

        /// <summary>
        /// Sets each group's SelectedItem to its first checked command, or null when none is
        /// checked.
        /// </summary>
        private void UpdateSelectedItem()
        {
            foreach (var group in FamiliesList.Items.OfType<HierarchicalUIData>())
            {
                group.SelectedItem = group.Items.Cast<UICommand>().FirstOrDefault(f => f.IsChecked);
            }
        }
    }
}
