/*
 * Backs one side of an instrument picker: it holds the style, battery, volume control, fitting
 * level and feature lists the UI binds to, and turns each user choice into an InstrumentFilter
 * that the selection support service resolves into a filtered overview and a default instrument.
 * Initialize fills the lists from a FamilySetup. Each Selected* setter may ask
 * shouldAbortSelectionChange first, then goes through a Select* method into UpdateState, which
 * enables or disables list items and queues UpdateSelectedProperties on the UI context so the
 * selections match the default instrument. The suppressExecution counter is shared state: while it
 * is above zero, setters and feature check events only store values, so programmatic updates do
 * not re-enter the filter logic. lastFilter and lastFilterResult cache the last lookup so an
 * unchanged filter is not queried again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Windows.Threading;
using Syrora.MpConfig;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.UsageLoggingServiceInterface;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;
using EventArgs = System.EventArgs;
using Phoenix.Serialize;
using PhoenixTechnicalTypes = Galmeria.Phoenix;

namespace Galmeria.Phoenix.GenieViews.InstrumentSelection
{
    // The HIPC extensions both 202 and 171 hold are taken from 202 (the fuller copy); 171-only ones (Compare) from 171
    using static Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions;
    /// <summary>
    /// The side given to the constructor goes into the Sides of every filter this class builds and
    /// into every event it raises, so one instance serves exactly one ear.
    /// </summary>
    public class InstrumentSelectionSide : PhoenixLanguageAwareBase
    {
        /// <summary>
        /// Each event starts with an empty delegate, so raising it needs no null check even when
        /// nothing has subscribed.
        /// </summary>
        public event EventHandler<EventArgs<StrictSide>> SelectedInstrumentChanged = delegate { };
        public event EventHandler<EventArgs<StrictSide>> SelectedStyleChanged = delegate { };
        /// <summary>
        /// Raised on every assignment of null to SelectedInstrument, including when it was already
        /// null, unlike SelectedInstrumentChanged which fires only on a real change.
        /// </summary>
        public event EventHandler<EventArgs<StrictSide>> NoneInstrumentSelected = delegate { };
        private readonly IUiSynchronizationContext uiSynchronizationContext;

        /// <summary>
        /// The family's full battery list with the NONE entry in front, built in Initialize;
        /// SelectNoneStyle uses it to restore every battery after a style had narrowed the list.
        /// </summary>
        private IList<string> allBatteries = new List<string>();
        /// <summary>
        /// Captured by UpdateInitialSmartSpeakerModuleData and handed back by
        /// UpdateSmartSpeakerModuleData when the instrument's fitting level matches the one stored
        /// in this data.
        /// </summary>
        private SmartSpeakerModuleData initialSmartSpeakerModuleData;
        /// <summary>
        /// Backing field of SelectedInstrument; Initialize and OnSelectionChanged write it directly
        /// so that no change events fire and the SSM data is not recomputed.
        /// </summary>
        private InstrumentSelectionManager.InstrumentKey selectedInstrument;
        private const string NoneBattery = "HIPC.BatterySize.NONE";
        private const string NoneVolumeControl = "HIPC.VolumeControl.NONE";
        private InstrumentSelectionManager.FamilyKey selectedFamily;
        /// <summary>
        /// A counter rather than a flag so nested suppression balances: Initialize raises it to 1,
        /// a nested SelectStyle raises it to 2 and lowers it back to 1, and only at 0 do
        /// ExecuteIfPossible and OnFeatureCheckedStateChanged act.
        /// </summary>
        private int suppressExecution;
        /// <summary>
        /// Working filter that the Select* methods and feature toggles edit; it stays null until
        /// Initialize (with a family overview), ApplyInstrument or a Select method with an
        /// instrument assigns it.
        /// </summary>
        private InstrumentSelectionManager.InstrumentFilter filter;
        private readonly Lazy<InstrumentSelectionManager.IInstrumentSelectionSupport> instrumentSelectionSupport;
        private readonly Lazy<AcousticsManager.IAcousticsManager> acousticsManager;
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IConfigurationManagerSupport> configurationManagerSupport;
        private readonly StrictSide side;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly IInSituWarningManager inSituWarningManager;
        /// <summary>
        /// Asked before a user change would alter the chosen instrument; returning true cancels the
        /// change and the setter puts back the previous value. Every caller passes true except the
        /// style setter, which passes false when the new style is a none style.
        /// </summary>
        private readonly Func<bool, bool> shouldAbortSelectionChange;
        private readonly Lazy<InstrumentSelectionManager.IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IQueryVariabilityModel> variabilityModel;
        /// <summary>
        /// Set only when Initialize receives an instrument whose family is not among the active
        /// families; GetDefaultInstrument falls back to it when a lookup yields no default
        /// instrument.
        /// </summary>
        private InstrumentSelectionManager.InstrumentKey instrumentFromDisabledFamily;
        /// <summary>
        /// Group ID for all push-button capabilities in the volume control list; it is also a
        /// prefix of the checkbox group ID below, so IsFeaturesGroupPushButton matches both.
        /// </summary>
        private const string PushButtonFeaturesGroupVC = "FeaturesGroup.PushButton";
        /// <summary>
        /// Group ID that replaces the push-button capabilities in the feature checkbox list.
        /// </summary>
        private const string PushButtonFeaturesGroup = "FeaturesGroup.PushButton.CheckBox";
        /// <summary>
        /// Cache of TryUpdateFilterForStyle: the last style filter and its result, so the service
        /// is queried again only when the style filter changes.
        /// </summary>
        private InstrumentSelectionManager.InstrumentFilter filterForStyle;
        private InstrumentSelectionManager.FilterResult resultForStyle;
        /// <summary>
        /// Deep copy of the last filter passed to GetFilteredFeatureOverview; a copy is needed
        /// because the Select* methods edit the working filter object in place, and a shared
        /// reference would always compare equal to the next request.
        /// </summary>
        private InstrumentSelectionManager.InstrumentFilter lastFilter;
        private InstrumentSelectionManager.FilterResult lastFilterResult;
        /// <summary>
        /// Remembers whether the cached result was built for a connected instrument, since that
        /// result is assembled locally and must not be reused for a disconnected lookup.
        /// </summary>
        private bool lastFilterWasConnected;
        /// <summary>
        /// Set when the user picks the NONE volume control and cleared when a feature checkbox is
        /// toggled; while set, GetVolumeControlToDisplay always answers NONE.
        /// </summary>
        private bool userJustSelectedVcNone;
        /// <summary>
        /// Family-specific style IDs that behave like NONE; replaced by FillStyles and never null
        /// after construction unless assigned null elsewhere.
        /// </summary>
        private string[] extendedNoneStyles;
        public const string NoneStyle = "HIPC.Style.NONE";
        /// <summary>
        /// The style last applied through the setter, used to detect a real change and to restore
        /// the binding when the change is aborted; Initialize clears it.
        /// </summary>
        private StyleItem previousSelectedStyle;
        public bool IsFamilyActive
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public InstrumentSelectionManager.InstrumentKey SelectedInstrument
        {
            get => selectedInstrument;
            set
            {
                // Only a real change updates SSM data and raises events; SSM data is updated first
                // so handlers of SelectedInstrumentChanged already see it on the instrument.
                if (selectedInstrument != value)
                {
                    selectedInstrument = value;
                    UpdateSmartSpeakerModuleData();
                    SelectedInstrumentChanged(this, new EventArgs<StrictSide>(side));
                    RaisePropertyChanged(nameof(SelectedInstrument));
                }

                if (value == null)
                {
                    NoneInstrumentSelected(this, new EventArgs<StrictSide>(side));
                }
            }
        }

        /// <summary>
        /// Adopts an instrument chosen elsewhere without raising change events: the field is set
        /// directly and UpdateState is told not to set SelectedInstrument. With a null key
        /// GetInstrumentFilter returns null, so UpdateState takes its null branch and does set
        /// SelectedInstrument to null through the property.
        /// </summary>
        internal virtual void OnSelectionChanged(InstrumentSelectionManager.InstrumentKey key)
        {
            selectedInstrument = key;
            var filterForSourceInstrument = GetInstrumentFilter(key);
            UpdateState(filterForSourceInstrument, updateSelectedInstrument: false);
        }

        public string Receiver
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public UICollection<StyleItem> Styles { get; set; }
        public StyleItem SelectedStyle
        {
            get => GetBackingValue<StyleItem>();
            set
            {
                // AreEqual compares null-safely, so assigning null twice or the same item again
                // returns before anything is stored.
                if (AreEqual(SelectedStyle, value))
                {
                    return;
                }

                // The new style is stored before the abort check so the binding shows it; if the
                // change is cancelled, the previous style is written back directly without
                // re-running this setter.
                SetBackingValue(value);

                if (value != null)
                {
                    var settingStyleWasAborted = false;

                    // When execution is suppressed the lambda is skipped, settingStyleWasAborted
                    // stays false, and the style is still recorded and SelectedStyleChanged still
                    // fires, so programmatic selections are tracked too.
                    ExecuteIfPossible(() =>
                    {
                        if (!Equals(previousSelectedStyle, value))
                        {
                            // Aborting a change to a real style would disconnect instruments;
                            // moving to a none style would not, so false is passed in that case.
                            var willDisconnectIfAborted = !IsNoneStyle(value.StyleId);
                            // Moving from one none style to another, or from no previous style to
                            // a none style, changes no instrument, so no confirmation is asked.
                            // Example: previous NONE, new extended none style: both are none
                            // styles, the check is skipped and SelectStyle runs.
                            var settingExtendedNoneStyleWhileAlreadyUsingOne = IsNoneStyle(value.StyleId) &&
                                (previousSelectedStyle == null || IsNoneStyle(previousSelectedStyle.StyleId));

                            if (!settingExtendedNoneStyleWhileAlreadyUsingOne && shouldAbortSelectionChange(willDisconnectIfAborted))
                            {
                                SetBackingValue(previousSelectedStyle);
                                settingStyleWasAborted = true;
                            }
                            else
                            {
                                SelectStyle(value.StyleId);
                            }
                        }
                    });

                    if (!settingStyleWasAborted)
                    {
                        previousSelectedStyle = value;
                        SelectedStyleId = value.StyleId;
                        SelectedStyleChanged(this, new EventArgs<StrictSide>(side));
                    }
                }
            }
        }

        [LanguageChangeAware]
        public string SelectedStyleId
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public UICollection<InstrumentFeatureItem> Batteries { get; }

        public StrictSide Side => side;

        public InstrumentFeatureItem SelectedBattery
        {
            get => GetBackingValue<InstrumentFeatureItem>();
            set
            {
                // The previous item is kept so a cancelled change can be restored.
                var previousValue = SelectedBattery;
                if (AreEqual(previousValue, value))
                {
                    return;
                }

                SetBackingValue(value);

                if (value != null)
                {
                    // The revert is posted to the UI context, so it runs after the current
                    // assignment has finished rather than inside it.
                    void Action()
                    {
                        SetBackingValue(previousValue);
                    }

                    // Computed before the deferred check; with no style or the plain NONE style a
                    // battery change does not alter the instrument and no confirmation is asked.
                    var wouldDisconnectInstruments = ChangeAffectsInstrumentSelection();

                    ExecuteIfPossible(() =>
                    {
                        if (wouldDisconnectInstruments && shouldAbortSelectionChange(true))
                        {
                            InvokeAsync(Action);
                        }
                        else
                        {
                            SelectBattery(value.FeatureId);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Selectable only when more than one battery is enabled and the family is active; one
        /// enabled battery leaves nothing to choose.
        /// </summary>
        public bool CanSelectBatteries =>
            Batteries.Count(c => c.IsEnabled) > 1 &&
            IsFamilyActive;

        public bool AreBatteriesAvailable => Batteries.Any(b => b.IsVisible);

        public UICollection<InstrumentFeatureItem> VolumeControls { get; }
        public InstrumentFeatureItem SelectedVolumeControl
        {
            get => GetBackingValue<InstrumentFeatureItem>();
            set
            {
                var previousValue = SelectedVolumeControl;
                if (AreEqual(previousValue, value))
                {
                    return;
                }

                SetBackingValue(value);

                if (value != null)
                {
                    void Action()
                    {
                        SetBackingValue(previousValue);
                    }

                    ExecuteIfPossible(() =>
                    {
                        // Confirmation is asked only when a wheel is involved on either side of
                        // the change or a push button is being added to an instrument that has
                        // none. Example: switching between two non-wheel controls on an instrument
                        // that already has a push button applies without asking.
                        var isModifyingWheel = InstrumentFeatures.VolumeControlIsWheel(previousValue?.FeatureId ?? string.Empty) ||
                                                      InstrumentFeatures.VolumeControlIsWheel(value.FeatureId);
                        var isAddingPushButton = InstrumentFeatures.VolumeControlIsPushButton(value.FeatureId) &&
                                                        !InstrumentFeatures.HasAnyPushButton(SelectedInstrument);
                        var wouldDisconnectInstruments = ChangeAffectsInstrumentSelection();

                        if ((isModifyingWheel || isAddingPushButton) && wouldDisconnectInstruments && shouldAbortSelectionChange(true))
                        {
                            InvokeAsync(Action);
                        }
                        else
                        {
                            SelectVolumeControl(value.FeatureId);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// With no instrument chosen the list stays selectable even if only one entry is enabled,
        /// so a NONE-style setup can still pick a control.
        /// </summary>
        public bool CanSelectVolumeControl => IsFamilyActive
                                              && (VolumeControls.Count(vc => vc.IsEnabled) > 1 || SelectedInstrument == null);

        public bool IsVolumeControlAvailable => VolumeControls.Any(vc => vc.IsVisible);

        public UICollection<InstrumentFeatureItem> FittingLevels { get; }

        public InstrumentFeatureItem SelectedFittingLevel
        {
            get => GetBackingValue<InstrumentFeatureItem>();
            set
            {
                var previousValue = SelectedFittingLevel;
                if (AreEqual(previousValue, value))
                {
                    return;
                }

                SetBackingValue(value);

                if (value != null)
                {
                    void Action()
                    {
                        SetBackingValue(previousValue);
                    }

                    ExecuteIfPossible(() =>
                    {
                        // Uses the selected instrument's filter, or the working filter when no
                        // instrument is chosen; with a removable speaker the fitting level can
                        // change without confirmation.
                        var isEmbeddedSpeaker = InstrumentFeatures.FilterHasRemovableSpeaker(GetInstrumentFilter(SelectedInstrument) ?? filter);
                        if (!isEmbeddedSpeaker && ChangeAffectsInstrumentSelection() && shouldAbortSelectionChange(
                            true))
                        {
                            InvokeAsync(Action);
                            return;
                        }
                        SelectFittingLevel(value.FeatureId);
                    });
                }
            }
        }

        /// <summary>
        /// For an inactive family the list is still selectable when the instrument has a removable
        /// speaker, provided more than one fitting level is enabled.
        /// </summary>
        public bool CanSelectFittingLevels => FittingLevels.Count(c => c.IsEnabled) > 1 &&
                                              (IsFamilyActive ||
                                               InstrumentFeatures.HasRemovableSpeaker(SelectedInstrument));

        public UICollection<InstrumentFeatureItem> Features { get; }
        /// <summary>
        /// Features are hidden only for extended none styles; the plain NONE style still shows them
        /// so users can filter by feature.
        /// </summary>
        public bool ShowFeatures => !IsExtendedNoneStyle(SelectedStyle?.StyleId);

        /// <summary>
        /// Lazy services are not resolved here; the first call that reads one resolves it. All
        /// lists start empty and the working filter stays null.
        /// </summary>
        public InstrumentSelectionSide(
            StrictSide side,
            IUiSynchronizationContext uiSynchronizationContext,
            Lazy<InstrumentSelectionManager.IInstrumentSelectionSupport> support,
            Lazy<AcousticsManager.IAcousticsManager> acousticsManager,
            IInSituWarningManager inSituWarningManager,
            Lazy<ISortingService> sortingService,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IConfigurationManagerSupport> configurationManagerSupport,
            Func<bool, bool> shouldAbortSelectionChange,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<InstrumentSelectionManager.IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IQueryVariabilityModel> variabilityModel)
            : base(eventAggregator)
        {
            this.uiSynchronizationContext = uiSynchronizationContext;
            this.side = side;
            this.acousticsManager = acousticsManager;
            instrumentSelectionSupport = support;
            this.inSituWarningManager = inSituWarningManager;
            this.sortingService = sortingService;
            this.fittingSupport = fittingSupport;
            this.configurationManagerSupport = configurationManagerSupport;
            this.shouldAbortSelectionChange = shouldAbortSelectionChange;
            this.selectionSupport = selectionSupport;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.variabilityModel = variabilityModel;
            Styles = new UICollection<StyleItem>();
            Batteries = new UICollection<InstrumentFeatureItem>();
            VolumeControls = new UICollection<InstrumentFeatureItem>();
            FittingLevels = new UICollection<InstrumentFeatureItem>();
            Features = new UICollection<InstrumentFeatureItem>();
            // An empty array rather than null keeps IsExtendedNoneStyle and Contains checks simple
            // before FillStyles runs.
            extendedNoneStyles = Array.Empty<string>();
        }

        /// <summary>
        /// Does nothing when the style is not listed or already in the requested state; otherwise
        /// flips the item and raises a change for Styles.
        /// </summary>
        public void EnableStyle(string styleId, bool isEnabled)
        {
            var style = Styles.FirstOrDefault(style => style.StyleId == styleId);
            if (style != null && style.IsEnabled != isEnabled)
            {
                style.IsEnabled = isEnabled;
                RaisePropertyChanged(nameof(Styles));
            }
        }

        public void ResetStyleSelection()
        {
            // Goes through the SelectedStyle setter, so the usual confirmation and SelectStyle
            // logic apply.
            SetStyleSelection(NoneStyle);
        }

        public void SetStyleSelection(string styleId)
        {
            // An ID not in Styles yields null, which the setter stores without running any
            // selection logic.
            SelectedStyle = Styles.FirstOrDefault(s => s.StyleId == styleId);
        }

        public void Initialize(FamilySetup familySetup, InstrumentSelectionManager.InstrumentKey instrument, bool instrumentHasConnection,
            string forcedExtendedNoneStyle = null, bool forceInitialize = false)
        {
            // A null setup empties every list and tells the bindings that batteries and volume
            // controls are no longer available.
            if (familySetup == null)
            {
                Styles.Clear();
                FittingLevels.Clear();
                Batteries.Clear();
                VolumeControls.Clear();
                Features.Clear();
                RaisePropertyChanged(nameof(AreBatteriesAvailable));
                RaisePropertyChanged(nameof(IsVolumeControlAvailable));
                return;
            }

            // Skips re-initialising when neither the call nor the current state has an instrument
            // and the family is unchanged, unless forceInitialize is set.
            if (!forceInitialize && instrument == null && selectedInstrument == null && familySetup.Family == selectedFamily)
            {
                return;
            }

            string extendedNoneStyle = null;
            // Keeps the current extended none style when re-initialising the same family without
            // an instrument, provided the new setup still lists it. In this case
            // forcedExtendedNoneStyle is ignored, because the else branch is not reached.
            if (instrument == null && IsExtendedNoneStyle(SelectedStyle?.StyleId))
            {
                if (familySetup.ExtendedNoneStyles.Contains(SelectedStyle.StyleId) && selectedFamily?.Name == familySetup?.Family?.Name)
                {
                    extendedNoneStyle = SelectedStyle.StyleId;
                }
            }
            else if (forcedExtendedNoneStyle != null)
            {
                extendedNoneStyle = forcedExtendedNoneStyle;
            }

            // Cleared so that the next style assignment counts as a change and is applied.
            previousSelectedStyle = null;
            selectedFamily = familySetup.Family;
            // Version is taken from the instrument's release package, so with no instrument the
            // filter carries no version.
            filter = new InstrumentSelectionManager.InstrumentFilter
            {
                FamilyKey = new[] { familySetup.Family },
                Sides = new[] { side },
                Version = instrument?.InstrumentId?.ReleasePackageVersionFull()?.ToString()
            };
            instrumentFromDisabledFamily = null;

            var familiesResult = instrumentSelectionSupport.Value.GetFamilies();
            // The family is active when any family from GetFamilies has the same name.
            IsFamilyActive = familiesResult.Any(family => family.Name == familySetup.Family.Name);
            if (instrument != null)
            {
                if (!IsFamilyActive)
                {
                    // For an inactive family the overview is rebuilt from the single instrument,
                    // so each list offers only that instrument's values.
                    familySetup.FamilyOverview = InstrumentKeyToFamilyOverviewPlusFittingLevels(instrument);
                    instrumentFromDisabledFamily = instrument;
                }
                else if (instrumentSelectionSupport.Value.IsDetectableOnly(instrument.InstrumentId))
                {
                    // A detectable-only instrument's style may be missing from the family
                    // overview; Union adds it without duplicating an existing entry.
                    var styles = new[] { instrument.InstrumentId.Style() };
                    familySetup.FamilyOverview.Styles =
                        familySetup.FamilyOverview.Styles
                            .Union(styles)
                            .ToArray();
                }
            }

            // Returning here happens before the counter is raised, so suppressExecution stays
            // balanced.
            if (familySetup.FamilyOverview == null)
            {
                return;
            }

            // The Fill and Update calls below change selections; while the counter is raised,
            // setters only store values and do not start new lookups.
            suppressExecution++;

            var features = GetFilteredAndSortedFeatures(familySetup.FamilyOverview);
            // Despite its name this holds every style of the overview, sorted by the sorting
            // service.
            var singleStyle = sortingService.Value.Sort("Instrument.Styles",
                familySetup.FamilyOverview.Styles,
                item => item,
                item => item);

            FillStyles(familySetup.ToolTipMapping, singleStyle, familySetup.ExtendedNoneStyles);
            
            FillFeatures(features);

            //this.SelectedInstrument must not be set here or else it will build up a history of instruments
            selectedInstrument = instrument;

            // The full battery list with NONE is kept for later restores by SelectNoneStyle.
            allBatteries = GetBatteries(
                familySetup.FamilyOverview.BatterySizes, addEmpty: true).ToList();
            // Without an instrument, or for an inactive family, lists come from the whole family
            // overview; otherwise from the overview for the instrument's style and version.
            if (instrument == null || !IsFamilyActive)
            {
                FillAndSortFittingLevels(familySetup.FamilyOverview.FittingLevels);
                FillAndSortBatteries(GetBatteries(
                    familySetup.FamilyOverview.BatterySizes,
                    addEmpty: true));
                FillAndSortVolumeControls(GetAllSelectableVolumeControls(familySetup.FamilyOverview),
                    ShouldAddNoneVc(false));
            }
            else
            {
                FillAndSortFittingLevelAndBatteryAndVolumeControl(instrumentHasConnection, instrument.InstrumentId.ReleasePackageVersionFull());
            }

            var instrumentFilter = GetInstrumentFilter(instrument);

            // Runs before UpdateState so the session's SSM data is stored before any later fitting
            // level change clears it.
            UpdateInitialSmartSpeakerModuleData();
            // updateSelectedInstrument is false because the instrument was already placed in the
            // field above.
            UpdateState(instrumentFilter, false, instrumentHasConnection, extendedNoneStyle, instrument?.InstrumentId.ReleasePackageVersionFull());
            UpdateReceiver(instrument);
            // Without an active instrument the current style is applied again, narrowing the lists
            // to that style.
            if (instrument == null || !IsFamilyActive)
            {
                SelectStyle(SelectedStyle?.StyleId);
            }

            suppressExecution--;
            // Raised after the counter drops, once SelectedStyle has its final value for this
            // call.
            RaisePropertyChanged(nameof(ShowFeatures));
        }

        private string GetReceiver(InstrumentSelectionManager.InstrumentKey instrumentKey)
        {
            // The receiver is read from the instrument's fitting level property; a null key or ID
            // yields null.
            return instrumentKey?.InstrumentId?.FittingLevel();
        }

        /// <summary>
        /// Builds an overview that offers only this instrument's battery, style and attachment
        /// method; its hardware capabilities are used both as selectable and as fixed, and fitting
        /// levels come from the support service.
        /// </summary>
        private InstrumentSelectionManager.FamilyOverview InstrumentKeyToFamilyOverviewPlusFittingLevels(InstrumentSelectionManager.InstrumentKey instrument)
        {
            return new InstrumentSelectionManager.FamilyOverview
            {
                BatterySizes = new[] { instrument.InstrumentId.BatterySize() },
                FamilyKey = new[] { instrument.Family },
                FittingLevels = instrumentSelectionSupport.Value.GetAvailableFittingLevels(instrument.InstrumentId),
                SelectableCapabilities = instrument.InstrumentId.HardwareCapabilities(instrumentSelectionSupport.Value),
                FixedCapabilities = instrument.InstrumentId.HardwareCapabilities(instrumentSelectionSupport.Value),
                Styles = new[] { instrument.InstrumentId.Style() },
                AttachmentMethods = new[] { instrument.InstrumentId.AttachmentMethod() }
            };
        }

        public void ApplyInstrument(InstrumentSelectionManager.InstrumentKey newInstrument)
        {
            // The XOR is true when exactly one of old and new is null; the second part is true
            // when both exist but differ, versions included. Only then is confirmation asked.
            // Example: replacing no instrument with one asks; applying the same instrument again
            // does not and simply refreshes the lists.
            if ((SelectedInstrument == null ^
                 newInstrument == null ||
                 SelectedInstrument != null && newInstrument != null &&
                 !newInstrument.InstrumentId.Compare(SelectedInstrument.InstrumentId,
                     HipcConfigurationCompareOptions.CompareVersions)) && shouldAbortSelectionChange(true))
            {
                return;
            }

            // Goes through the property so change events and the SSM update run.
            SelectedInstrument = newInstrument;
            if (newInstrument != null)
            {
                // Lists are refilled for the new instrument before UpdateState enables items and
                // selects the default instrument.
                FillAndSortFittingLevelAndBatteryAndVolumeControl(false, newInstrument.InstrumentId?.ReleasePackageVersionFull());
                filter = GetInstrumentFilter(newInstrument);
                UpdateState(filter, true, false, releasePackageVersion: newInstrument.InstrumentId?.ReleasePackageVersionFull());
                // After a none style may have disabled styles, re-enables them for an active
                // family.
                ReEnableStyles();
            }
            else
            {
                // A null instrument resets this side to the NONE style and clears its lists.
                SelectNoneStyle();
            }

            // Posted to the UI context instead of raised at once.
            InvokeAsync(() => RaisePropertyChanged(nameof(ShowFeatures)));
        }

        /// <summary>
        /// The lists come from the instrument's family and style, not from the exact instrument, so
        /// alternatives stay listed; UpdateState then enables the reachable ones. Does nothing when
        /// no instrument is chosen.
        /// </summary>
        private void FillAndSortFittingLevelAndBatteryAndVolumeControl(bool instrumentHasConnection, Version releasePackageVersion = null)
        {
            if (selectedInstrument != null)
            {
                // Capabilities are not carried over, so the style filter is constrained only by
                // family, style, side and version.
                TryUpdateFilterForStyle(selectedInstrument.Family,
                    selectedInstrument.InstrumentId.Style(), false, releasePackageVersion);
                var filledOverview = resultForStyle.FilteredOverview;

                FillAndSortFittingLevels(filledOverview.FittingLevels);
                FillAndSortBatteries(GetBatteries(filledOverview.BatterySizes));
                FillAndSortVolumeControls(GetAllSelectableVolumeControls(filledOverview), ShouldAddNoneVc(instrumentHasConnection));
            }
        }

        public void UpdateReceiver(InstrumentSelectionManager.InstrumentKey instrumentKey = null)
        {
            // With no instrument the receiver is always cleared, whatever key is passed.
            if (SelectedInstrument == null)
            {
                Receiver = null;
                return;
            }

            string receiver;
            // An explicit key wins; otherwise the session's tagged acoustic options for this side
            // are searched for the first receiver entry.
            if (instrumentKey != null)
            {
                receiver = GetReceiver(instrumentKey);
            }
            else
            {
                var acousticsForSession = acousticsManager.Value.GetTaggedAcousticOptions(fittingSupport.Value.SessionId, side);
                acousticsForSession = acousticsForSession.Where(c => c.AcousticType == AcousticsManager.AcousticType.Receiver).ToArray();
                receiver = acousticsForSession.FirstOrDefault()?.Value;
            }

            // When no receiver was found, an instrument with a removable speaker shows its fitting
            // level; any other instrument shows none.
            if (receiver != null)
            {
                Receiver = receiver;
            }
            else
            {
                if (SelectedInstrument.InstrumentId == null)
                {
                    Receiver = null;
                }
                else if (InstrumentFeatures.HasRemovableSpeaker(SelectedInstrument))
                {
                    Receiver = SelectedInstrument.InstrumentId.FittingLevel();
                }
                else
                {
                    Receiver = null;
                }
            }
        }

        private void UpdateSmartSpeakerModuleData()
        {
            if (selectedInstrument != null)
            {
                // The variability model says which SSM type the instrument supports; an empty
                // answer or the none variant means it has no SSM and its data is cleared.
                var supportedSsmType = variabilityModel.Value.GetVariant(selectedInstrument.InstrumentId.ToHearingDeviceConfiguration(), "FVM.SupportedSsmType");
                if (!string.IsNullOrEmpty(supportedSsmType) && supportedSsmType != "FVM.SupportedSsmType.None")
                {
                    // The serial number of this side in the session snapshot; it is present when a
                    // physical instrument is recorded for this side.
                    var serialNumber = instrumentSelectionManager.Value
                        .GetInstrumentSelectionSnapshot(fittingSupport.Value.SessionId)
                        .Value(side)
                        ?.SerialNumber;
                    var fittingLevel = selectedInstrument.InstrumentId.FittingLevel();
                    // Recorded data is reused only when the instrument has no SSM data yet and its
                    // fitting level matches the stored one. Example: stored FittingLevel M matches
                    // only an instrument fitting level of "HIPC.FittingLevel.M"; any other level
                    // gets new data.
                    if (serialNumber != null && selectedInstrument.SmartSpeakerModuleData == null)
                    {
                        if (fittingLevel == "HIPC.FittingLevel." + initialSmartSpeakerModuleData?.FittingLevel)
                        {
                            selectedInstrument.SmartSpeakerModuleData = initialSmartSpeakerModuleData;
                        }
                        else
                        {
                            selectedInstrument.SmartSpeakerModuleData = CreateSsmDataForSimulation();
                        }
                    }
                    else
                    {
                        // Without a serial number, or when the instrument already carries data,
                        // the data is replaced by newly created SSM data.
                        selectedInstrument.SmartSpeakerModuleData = CreateSsmDataForSimulation();
                    }
                }
                else
                {
                    selectedInstrument.SmartSpeakerModuleData = null;
                }
            }
        }

        private void TryUpdateFilterForStyle(InstrumentSelectionManager.FamilyKey family, string style, bool retainSelectedCapabilities, Version releasePackageVersion = null)
        {
            // Each call builds a fresh filter of style, family, side and version.
            var filterForStyle = new InstrumentSelectionManager.InstrumentFilter
            {
                Styles = new[] { style },
                FamilyKey = new[] { family },
                Sides = new[] { side },
                Version = releasePackageVersion?.ToString()
            };

            // Capabilities, batteries and fitting levels are carried over only when the previous
            // style was a none style, so choices made while browsing without a style narrow the
            // first real style. In every other case all three are left null.
            if (retainSelectedCapabilities)
            {
                var selectedNoneStyle = previousSelectedStyle != null && IsNoneStyle(previousSelectedStyle.StyleId);
                filterForStyle.HardwareCapabilities = selectedNoneStyle ? lastFilter?.HardwareCapabilities : null;
                filterForStyle.BatterySizes = selectedNoneStyle ? lastFilter?.BatterySizes : null;
                filterForStyle.FittingLevels = selectedNoneStyle ? lastFilter?.FittingLevels : null;
            }      

            // The service is queried only when the style filter differs from the cached one;
            // push-button group IDs are expanded first because the service works with single
            // capabilities.
            if (this.filterForStyle == null || !selectionSupport.Value.InstrumentFilterEquals(this.filterForStyle, filterForStyle))
            {
                this.filterForStyle = filterForStyle;
                UnGroupFeatures(this.filterForStyle);
                resultForStyle = instrumentSelectionSupport.Value.GetFilteredFeatureOverview(fittingSupport.Value.SessionId, this.filterForStyle);
            }
        }

        private SmartSpeakerModuleData CreateSsmDataForSimulation()
        {
            // Carries only this side and a State of -1; UpdateSmartSpeakerModuleData uses it
            // whenever recorded data cannot be reused.
            return new SmartSpeakerModuleData
            {
                State = (SmartSpeakerState)(-1),
                PhysicalSide = side
            };
        }

        public InstrumentSelectionManager.FilterResult GetFilteredFeatureOverview(
            InstrumentSelectionManager.InstrumentFilter instrumentFilter,
            bool instrumentHasConnection = false, Version releasePackageVersion = null)
        {
            // For a connected instrument or an inactive family the result is assembled from the
            // filter itself instead of a fresh overview query: its values become the overview,
            // capabilities count as fixed with none selectable, and only the default instruments
            // come from the service.
            if (instrumentHasConnection || !IsFamilyActive)
            {
                var instrumentFilterIncludesEmbeddedSpeaker =
                    InstrumentFeatures.FilterHasRemovableSpeaker(instrumentFilter);

                // A round trip through XML gives lastFilter its own copy, so later edits to the
                // caller's filter do not change it.
                var currentFilterResult = Serialization.ToXmlString(instrumentFilter);
                lastFilter = Serialization.FromXmlString<InstrumentSelectionManager.InstrumentFilter>(currentFilterResult);
                lastFilterResult = new InstrumentSelectionManager.FilterResult()
                {
                    FilteredOverview = new InstrumentSelectionManager.FamilyOverview
                    {
                        Styles = instrumentFilter.Styles,
                        FittingLevels = instrumentFilterIncludesEmbeddedSpeaker
                            ? FittingLevels.Select(p => p.FeatureId).ToArray()
                            : instrumentFilter.FittingLevels,
                        BatterySizes = instrumentFilter.BatterySizes,
                        FamilyKey = instrumentFilter.FamilyKey,
                        FixedCapabilities = instrumentFilter.HardwareCapabilities,
                        SelectableCapabilities = null
                    },
                    DefaultInstruments = instrumentSelectionSupport.Value.GetSideableInstrumentSummary(selectedInstrument)
                };
                // For an inactive family without connection the default instruments are forced
                // onto the filter's first fitting level; FittingLevels must have at least one
                // entry here, since First throws on an empty sequence.
                if (!IsFamilyActive && instrumentFilterIncludesEmbeddedSpeaker && !instrumentHasConnection)
                {
                    foreach (var side in lastFilterResult.DefaultInstruments.StrictSides())
                    {
                        var key = lastFilterResult.DefaultInstruments.Value(side)?.Instrument?.InstrumentId;
                        if (key != null)
                        {
                            var oppositeFittingLevel = key.FittingLevel();
                            var firstFittingLevel = instrumentFilter.FittingLevels.First();
                            if (oppositeFittingLevel != firstFittingLevel)
                            {
                                key.SetProperty(new PhoenixTechnicalTypes.StringProperty()
                                {
                                    Name = "HIPC.FittingLevel",
                                    Value = firstFittingLevel
                                });
                            }
                        }
                    }
                }
            }
            else
            {
                // Active family and no connection: the cached service path decides whether to
                // query again.
                TryGetFilteredFeatureOverview(instrumentFilter, instrumentHasConnection);
            }
            // Stored after either path so the next call knows what kind of result is cached.
            lastFilterWasConnected = instrumentHasConnection;
            return lastFilterResult;
        }

        private void TryGetFilteredFeatureOverview(InstrumentSelectionManager.InstrumentFilter instrumentFilter, bool instrumentHasConnection)
        {
            // A new query runs when the filter differs from the cached one, or when moving from a
            // connected result to a disconnected request, because the connected result was
            // assembled locally.
            if (!selectionSupport.Value.InstrumentFilterEquals(lastFilter, instrumentFilter)
                 || (lastFilterWasConnected && !instrumentHasConnection))
            {
                /*
                 NOTE: There are some problems with deep cloning the object using System.Runtime.Serialization.DataContractSerializer on some target machines.
                 The DataContractSerializer can't handle some backing fields of the Phoenix.BusinessLogic.InstrumentSelectionManager.InstrumentFilter.
                 Although the Genie Research application will work without deep cloning the object, if the serialization/deserialization fails,
                 we need to use the slower XmlSerializer instead of the DataContractSerializer until we can fix the problem.
                 */
                lastFilter = Serialization.CloneUsingSerialization(instrumentFilter, new SerializationOptions { UseXmlSerializer = true });
                // A second copy is expanded for the query, leaving lastFilter with grouped IDs so
                // the next comparison is made against the form callers pass; if cloning yields
                // null, the previous result stays cached.
                var filterWithHls = Serialization.CloneUsingSerialization(instrumentFilter, new SerializationOptions { UseXmlSerializer = true });
                if (filterWithHls != null)
                {
                    UnGroupFeatures(filterWithHls);
                    lastFilterResult = instrumentSelectionSupport.Value.GetFilteredFeatureOverview(fittingSupport.Value.SessionId, filterWithHls);
                }
            }
        }

        private void ExecuteIfPossible(Action value)
        {
            // Any level above zero means a programmatic update is running, and the action is
            // dropped rather than deferred.
            if (suppressExecution > 0)
            {
                return;
            }

            value?.Invoke();
        }

        private void FillAndSortFittingLevels(IEnumerable<string> unsortedFittingLevels)
        {
            FittingLevels.Clear();
            // Null entries are dropped; a null input leaves the list empty.
            var fittingLevelsToFill = unsortedFittingLevels?.Where(fittingLevel=>fittingLevel != null);
            if (fittingLevelsToFill != null)
            {

                var fittingLevels = sortingService.Value.Sort("Instrument.FittingLevels", fittingLevelsToFill,
                    item => item, item => item);
                FittingLevels.AddRange(fittingLevels.Select(x => new InstrumentFeatureItem(x)));
            }

            RaisePropertyChanged(nameof(CanSelectFittingLevels));
        }

        private void SelectFittingLevel(string name)
        {
            // The in-situ warning is shown before the filter changes.
            inSituWarningManager.ShowWarningIfNecessary(side);
            if (SelectedInstrument != null)
            {
                // With an instrument the filter is rebuilt from it, so every other dimension keeps
                // the instrument's values and only the fitting level changes.
                filter = GetInstrumentFilter(SelectedInstrument);
            }

            filter.FittingLevels = new[] { name };
            UpdateState(filter, true, releasePackageVersion: selectedInstrument?.InstrumentId.ReleasePackageVersionFull());
        }

        private void UpdateBatteriesState(string[] availableBatteries)
        {
            // The NONE entry is never touched and keeps its enabled state; a null list disables
            // every other battery.
            foreach (var item in Batteries.Where(c => c.FeatureId != NoneBattery))
            {
                item.IsEnabled = availableBatteries != null && availableBatteries.Contains(item.FeatureId);
            }
        }

        private void UpdateVolumeControlsState(string[] availableVolumeControls)
        {
            foreach (var item in VolumeControls.Where(c => c.FeatureId != NoneVolumeControl))
            {
                // Containment is group-aware, so the push-button group entry is enabled when any
                // push-button capability is available.
                item.IsEnabled = availableVolumeControls != null && HICapabilitiesContainFeature(availableVolumeControls, item.FeatureId);
            }
        }

        private void FillAndSortBatteries(IEnumerable<string> unsortedBatteries)
        {
            Batteries.Clear();
            if (unsortedBatteries != null)
            {
                var circuits = sortingService.Value.Sort("Instrument.Batteries",
                    unsortedBatteries,
                    item => item,
                    item => item)
                    .ToArray();

                // Each item gets the ID "Battery"; the two property changes let bindings
                // re-evaluate availability and selectability.
                Batteries.AddRange(circuits.Select(c => new InstrumentFeatureItem(c) { Id = "Battery" }));
            }

            RaisePropertyChanged(nameof(AreBatteriesAvailable));
            RaisePropertyChanged(nameof(CanSelectBatteries));
        }

        private static IEnumerable<string> GetBatteries(string[] batteries, bool addEmpty = false)
        {
            var result = new List<string>();

            // NONE comes first when the input is empty or addEmpty is set. Example: null gives
            // [NONE]; [A] gives [A]; [A] with addEmpty gives [NONE, A].
            var batteriesAreEmpty = batteries == null || !batteries.Any();
            if (batteriesAreEmpty || addEmpty)
            {
                result.Add(NoneBattery);
            }

            if (batteries != null)
            {
                result.AddRange(batteries);
            }

            return result;
        }

        private void SelectBattery(string name)
        {
            if (SelectedInstrument != null)
            {
                filter = GetInstrumentFilter(SelectedInstrument);
            }

            // Choosing NONE removes the battery constraint instead of filtering for a NONE
            // battery.
            filter.BatterySizes = name == NoneBattery ? null : new[] { name };

            // Check if change affects other instruments
            if (ChangeAffectsInstrumentSelection())
            {
                UpdateState(filter, true);
            }
            else
            {
                var resultWithAvailableBatteries =
                    GetFilteredFeatureOverview(filter, releasePackageVersion: selectedInstrument?.InstrumentId.ReleasePackageVersionFull());
                UpdateStylesState(resultWithAvailableBatteries.FilteredOverview.Styles);
            }
        }

        private void SelectVolumeControl(string name)
        {
            if (SelectedInstrument != null)
            {
                filter = GetInstrumentFilter(SelectedInstrument);
            }

            // Remembered so GetVolumeControlToDisplay keeps NONE shown after the default
            // instrument is recalculated.
            userJustSelectedVcNone = string.Equals(name, NoneVolumeControl);

            // The capabilities start from the checked feature boxes and are adjusted for the
            // chosen control.
            filter.HardwareCapabilities = ModifyCapabilitiesByVolumeControl(name,
                Features.Where(f => f.IsChecked)
                    .Select(f => f.FeatureId));

            // Check if change affects other instruments
            if (ChangeAffectsInstrumentSelection())
            {
                UpdateState(filter, true);
            }
            else
            {
                var resultWithAvailableVolumeControls =
                    GetFilteredFeatureOverview(filter, releasePackageVersion: selectedInstrument?.InstrumentId.ReleasePackageVersionFull());
                UpdateStylesState(resultWithAvailableVolumeControls.FilteredOverview.Styles);
            }
        }

        private string[] ModifyCapabilitiesByVolumeControl(string featureName, IEnumerable<string> vcRangeCapabilities)
        {
            // A HashSet removes duplicates. Example: checked {"FeaturesGroup.PushButton.CheckBox",
            // X} with NONE under a real style loses both group IDs and the wheel, leaving {X}.
            var vcModifiedCapabilities = new HashSet<string>(vcRangeCapabilities);

            if (string.Equals(featureName, PushButtonFeaturesGroupVC))
            {
                vcModifiedCapabilities.UnionWith(InstrumentFeatures.PushButtonCapabilities);
            }

            if (string.Equals(featureName, NoneVolumeControl))
            {
                vcModifiedCapabilities.Remove(PushButtonFeaturesGroupVC);
                // Under a none style the checkbox group stays, since features can still be chosen
                // independently there; SelectedStyle must be non-null at this point.
                if (!IsNoneStyle(SelectedStyle.StyleId))
                {
                    vcModifiedCapabilities.Remove(PushButtonFeaturesGroup);
                }
            }

            // The wheel feature is added for a wheel control and removed for every other control,
            // so it always follows the current choice.
            if (InstrumentFeatures.VolumeControlIsWheel(featureName))
            {
                vcModifiedCapabilities.Add(InstrumentFeatures.ControlWheelFeatureName);
            }
            else
            {
                vcModifiedCapabilities.Remove(InstrumentFeatures.ControlWheelFeatureName);
            }

            return vcModifiedCapabilities.ToArray();
        }

        private bool ShouldAddNoneVc(bool instrumentHasConnection)
        {
            // For a connected instrument NONE is offered only when it has no volume control;
            // otherwise only when there is no instrument or it is custom, BCXmini or BCX5mini.
            if (instrumentHasConnection)
            {
                return !InstrumentFeatures.HasVolumeControl(selectedInstrument);
            }

            return selectedInstrument == null ||
                    InstrumentFeatures.IsCustom(selectedInstrument) ||
                    InstrumentFeatures.IsBCXmini(selectedInstrument) ||
                    InstrumentFeatures.IsBCX5mini(selectedInstrument);
        }

        private void FillAndSortVolumeControls(string[] features, bool addEmpty)
        {
            VolumeControls.Clear();
            // A null feature list leaves the list empty, without even the NONE entry.
            if (features != null)
            {
                var vc = new List<string>();
                if (addEmpty)
                {
                    vc.Add(NoneVolumeControl);
                }

                // Only volume control capabilities are kept, and push-button ones then collapse
                // into one group entry before sorting.
                vc.AddRange(features.Where(feature => InstrumentFeatures.VolumeControlCapabilities.Contains(feature)));

                GroupHIFeaturesVC(vc);

                var vcSorted = sortingService.Value.Sort("Instrument.VolumeControls",
                    vc,
                    item => item, item => item)
                    .ToArray();

                VolumeControls.AddRange(vcSorted.Select(c => new InstrumentFeatureItem(c) { Id = "VolumeControl" }));
            }

            RaisePropertyChanged(nameof(CanSelectVolumeControl));
            RaisePropertyChanged(nameof(IsVolumeControlAvailable));
        }

        private void UpdateStylesState(string[] styles)
        {
            // None styles are never touched, so NONE and the extended none styles stay clickable;
            // a null list disables every other style.
            foreach (StyleItem item in Styles.Where(c => !IsNoneStyle(c.StyleId)))
            {
                item.IsEnabled = styles != null && styles.Contains(item.StyleId);
            }
        }

        private void UpdateFittingLevelsState(string[] fittingLevels)
        {
            foreach (var item in FittingLevels)
            {
                // A null list disables every fitting level.
                item.IsEnabled = fittingLevels != null && fittingLevels.Contains(item.FeatureId);
            }
        }

        private void FillStyles(FamilyToolTipMapping toolTipMapping, IEnumerable<string> selectableStyles, string[] familyExtendedNoneStyles)
        {
            Styles.Clear();
            // NONE is always first; the sorted styles follow and the extended none styles are
            // appended at the end, unsorted and without tooltips.
            Styles.Add(new StyleItem(NoneStyle));
            if (selectableStyles != null)
            {
                Styles.AddRange(selectableStyles.Select(styleId => new StyleItem(styleId)
                {
                    ToolTip = GetToolTip(toolTipMapping, styleId)
                }));
            }

            if (familyExtendedNoneStyles == null)
            {
                extendedNoneStyles = Array.Empty<string>();
                return;
            }

            extendedNoneStyles = familyExtendedNoneStyles;
            extendedNoneStyles.ForEach(style => Styles.Add(new StyleItem(style)));
        }

        private HierarchicalUIData GetToolTip(FamilyToolTipMapping toolTipMapping, string styleId)
        {
            // NONE has no tooltip.
            if (styleId == NoneStyle)
            {
                return null;
            }

            var toolTip = new HierarchicalUIData
            {
                LabelKey = "String." + styleId
            };

            if (toolTipMapping != null)
            {
                // SingleOrDefault throws if the mapping lists the same style ID twice; a missing
                // style only logs a warning and keeps the plain label.
                var styleToolTipMapping = toolTipMapping.Styles.SingleOrDefault(s => s.Id == styleId);
                if (styleToolTipMapping != null)
                {
                    var toolTipKeys = sortingService.Value.Sort("Instrument.ToolTips",
                            styleToolTipMapping.ToolTipKeys,
                            item => item, item => item);

                    // Each mapped key becomes a tooltip line, in the order the sorting service
                    // gives.
                    toolTipKeys.ForEach(t =>
                        toolTip.Items.Add(new UIDataItem { LabelKey = "String.Instrument.ToolTip." + t }));
                }
                else
                {
                    this.Logger().Warn("Cannot load Instrument Tool Tip mapping for the \"" + selectedFamily.Name +
                                                 "\" family and \"" +
                                                 styleId + "\" style");
                }
            }

            return toolTip;
        }

        private void ReEnableStyles()
        {
            // Only for an active family; the plain NONE style is re-enabled too, extended none
            // styles keep their state.
            if (IsFamilyActive)
            {
                foreach (StyleItem item in Styles)
                {
                    if (!IsExtendedNoneStyle(item.StyleId))
                    {
                        item.IsEnabled = true; //re-enables clicking if a none style was clicked last time
                    }
                }
            }
        }

        private void SelectStyle(string styleName)
        {
            inSituWarningManager.ShowWarningIfNecessary(side);
            // With an instrument chosen, the filter restarts from family and side only, dropping
            // constraints taken from that instrument; without one the accumulated filter is kept
            // and only the style is added.
            if (selectedInstrument != null)
            {
                filter = new InstrumentSelectionManager.InstrumentFilter { FamilyKey = new[] { selectedFamily }, Sides = new[] { side } };
            }

            ReEnableStyles();
            if (IsNoneStyle(styleName))
            {
                SelectNoneStyle();
            }
            else
            {
                filter.Styles = new[] { styleName };
                // Capabilities are carried over only if the previous style was a none style.
                TryUpdateFilterForStyle(selectedFamily, styleName, true);
                FillAndSortFittingLevels(resultForStyle?.FilteredOverview?.FittingLevels);
                FillAndSortBatteries(GetBatteries(resultForStyle?.FilteredOverview?.BatterySizes));

                // Suppressed so that selections made while picking the default instrument do not
                // start further lookups.
                suppressExecution++;
                var defaultInstrument = GetDefaultInstrument(resultForStyle);
                var instrumentFilter = GetInstrumentFilter(defaultInstrument);
                UpdateState(instrumentFilter, updateSelectedInstrument: true);
                suppressExecution--;
                // The volume control list is filled after UpdateState, so the selection update it
                // queued works on the refilled list.
                FillAndSortVolumeControls(GetAllSelectableVolumeControls(resultForStyle?.FilteredOverview), ShouldAddNoneVc(false));
            }

            RaisePropertyChanged(nameof(ShowFeatures));
        }

        private void SelectNoneStyle()
        {
            // Clears the fitting level and receiver, and restores every battery of the family.
            SelectedFittingLevel = null;
            FittingLevels.Clear();
            RaisePropertyChanged(nameof(CanSelectFittingLevels));
            Receiver = null;
            RaisePropertyChanged(nameof(Receiver));

            FillAndSortBatteries(allBatteries);

            // Features are reset under suppression so OnFeatureCheckedStateChanged ignores the
            // resulting check changes.
            suppressExecution++;
            foreach (var item in Features)
            {
                item.IsChecked = false;
                item.IsEnabled = true;
            }
            suppressExecution--;

            // Goes through the property so NoneInstrumentSelected fires.
            SelectedInstrument = null;
            // Clearing the cache keeps the following lookup from being matched against the
            // previous filter.
            lastFilter = null;

            var resultWithAvailableVolumeControls =
                    GetFilteredFeatureOverview(filter);
            var familyOverview = resultWithAvailableVolumeControls?.FilteredOverview;
            FillAndSortVolumeControls(GetAllSelectableVolumeControls(familyOverview),
                ShouldAddNoneVc(false));
        }

        private void UpdateFeaturesState(string[] selectableCapabilities)
        {
            foreach (var item in Features)
            {
                // Uses group-aware containment; a null list disables every feature.
                item.IsEnabled = selectableCapabilities != null && HICapabilitiesContainFeature(selectableCapabilities, item.FeatureId);
            }
        }

        private void FillFeatures(Dictionary<string, bool> features)
        {
            // Old items are unsubscribed before the list is replaced, so they can no longer
            // trigger a lookup.
            foreach (var item in Features)
            {
                item.CheckedStateChanged -= OnFeatureCheckedStateChanged;
            }

            var featureItems = new List<InstrumentFeatureItem>();
            if (features != null)
            {
                foreach (var feature in features)
                {
                    // Every feature starts enabled; visibility comes from the dictionary, where
                    // blacklisted features are false.
                    var featureItem = new InstrumentFeatureItem(feature.Key)
                    {
                        IsEnabled = true,
                        IsVisible = feature.Value
                    };
                    featureItem.CheckedStateChanged += OnFeatureCheckedStateChanged;
                    featureItems.Add(featureItem);
                }
            }

            Features.Reset(featureItems);
        }

        ///<summary> Called when one of the feature items has had its checked state changes. This could be by the user or
        /// programatically if the UI gets reset automatically.</summary>
        private void OnFeatureCheckedStateChanged(object sender, EventArgs e)
        {
            // disregard events invoked while setting the checked state programmatically
            if (suppressExecution > 0)
            {
                return;
            }

            var featureItem = (InstrumentFeatureItem)sender;
            
            // disregard events from instrument features that are not in the current selection
            if (!Features.Contains(featureItem))
            {
                return;
            }

            // With an instrument, confirmation is asked only when the box now differs from the
            // instrument's capabilities; if cancelled, the box is flipped back and nothing else
            // changes.
            if (SelectedInstrument != null)
            {
                filter = GetInstrumentFilter(SelectedInstrument);
                if ((filter.HardwareCapabilities.Contains(featureItem.FeatureId) != featureItem.IsChecked)
                    && shouldAbortSelectionChange(true))
                {
                    featureItem.IsChecked = !featureItem.IsChecked;
                    return;
                }
            }

            // The filter gets exactly the checked features, group IDs included, and the NONE
            // volume control memory is dropped.
            filter.HardwareCapabilities = Features.Where(f => f.IsChecked).Select(c => c.FeatureId).ToArray();
            userJustSelectedVcNone = false;
            
            // Under the plain NONE style no instrument is chosen, so the change only enables or
            // disables styles.
            if (SelectedStyle?.StyleId == NoneStyle)
            {
                // The checked list has no volume control entry, so after expanding groups the
                // current control's capabilities are added back.
                UnGroupFeatures(filter);

                //Patch to allow toggling wheels on a custom device
                if (SelectedVolumeControl != null && SelectedVolumeControl.FeatureId != NoneVolumeControl)
                {
                    var hardwareCapabilities = filter.HardwareCapabilities.ToList();
                    if (InstrumentFeatures.VolumeControlIsWheel(SelectedVolumeControl.FeatureId))
                    {
                        hardwareCapabilities.Add(InstrumentFeatures.ControlWheelFeatureName);
                    }
                    else if (InstrumentFeatures.VolumeControlIsPushButton(SelectedVolumeControl.FeatureId))
                    {
                        hardwareCapabilities.AddRange(InstrumentFeatures.PushButtonCapabilities);
                    }
                    filter.HardwareCapabilities = hardwareCapabilities.ToArray();
                }

                var resultWithAvailableStyles = GetFilteredFeatureOverview(filter, releasePackageVersion: selectedInstrument?.InstrumentId.ReleasePackageVersionFull());
                UpdateStylesState(resultWithAvailableStyles.FilteredOverview.Styles);
            }
            else
            {
                // Under a real style the full update picks a new default instrument.
                UpdateState(filter, releasePackageVersion: selectedInstrument?.InstrumentId.ReleasePackageVersionFull());
            }
        }

        private void UpdateState(InstrumentSelectionManager.InstrumentFilter instrumentFilter,
            bool updateSelectedInstrument = true, bool instrumentHasConnection = false, string extendedNoneStyle = null, Version releasePackageVersion = null)
        {
            // A null filter means no instrument: selections move to NONE or the given extended
            // none style.
            if (instrumentFilter != null)
            {
                var resultWithAvailableCapabilities =
                    GetFilteredFeatureOverview(instrumentFilter, instrumentHasConnection, releasePackageVersion);
                // A missing overview disables every battery, fitting level, feature and every
                // non-NONE volume control.
                if (resultWithAvailableCapabilities?.FilteredOverview == null)
                {
                    UpdateFittingLevelsState(Array.Empty<string>());
                    UpdateBatteriesState(Array.Empty<string>());
                    UpdateVolumeControlsState(Array.Empty<string>());
                    UpdateFeaturesState(Array.Empty<string>());
                    return;
                }
                var filledOverview = resultWithAvailableCapabilities.FilteredOverview;
                
                UpdateFittingLevelsState(filledOverview.FittingLevels);

                //disconnected component applies to other side and cant be updated when other isnt connected
                UpdateReceiver(!instrumentHasConnection ? resultWithAvailableCapabilities.DefaultInstruments.Value(side).Instrument : null);

                UpdateBatteriesState(filledOverview.BatterySizes);
                // For a connected instrument only the first volume control is enabled.
                UpdateVolumeControlsState(GetSelectableVolumeControls(filledOverview.SelectableCapabilities, filledOverview.FixedCapabilities, instrumentHasConnection));
                UpdateFeaturesState(filledOverview.SelectableCapabilities);
                var defaultInstrument = GetDefaultInstrument(resultWithAvailableCapabilities);
                // Queues the selections to follow the default instrument; SelectedInstrument
                // itself is set only when asked.
                UpdateSelectionToMatchInstrument(defaultInstrument);
                if (updateSelectedInstrument)
                {
                    SelectedInstrument = resultWithAvailableCapabilities.DefaultInstruments.Value(side).Instrument;
                }
            }
            else
            {
                UpdateSelectionToMatchInstrument(null, extendedNoneStyle);
                SelectedInstrument = null;
            }

            // Raised on every path so bindings refresh availability and selectability.
            RaisePropertyChanged(nameof(CanSelectFittingLevels));
            RaisePropertyChanged(nameof(AreBatteriesAvailable));
            RaisePropertyChanged(nameof(CanSelectBatteries));
            RaisePropertyChanged(nameof(IsVolumeControlAvailable));
            RaisePropertyChanged(nameof(CanSelectVolumeControl));
        }

        ///<summary>Stores the initial SSM Data as it will be missing in later calls, this will ensure there will be one when changing fitting levels back again</summary>
        private void UpdateInitialSmartSpeakerModuleData()
        {
            var selectedInstruments = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(fittingSupport.Value.SessionId);
            // Only non-null data is stored, so a later snapshot without data keeps the earlier
            // value.
            if (selectedInstruments.Value(side)?.SmartSpeakerModuleData != null)
            {
                initialSmartSpeakerModuleData = selectedInstruments.Value(side).SmartSpeakerModuleData;
            }
        }

        private string[] GetAllSelectableVolumeControls(InstrumentSelectionManager.FamilyOverview familyOverview)
        {
            // A null overview gives null, which leaves the volume control list empty.
            return familyOverview == null
                ? null
                : InstrumentFeatures.GetVolumeControls(familyOverview.SelectableCapabilities,
                    familyOverview.FixedCapabilities);
        }

        private string[] GetSelectableVolumeControls(string[] selectableFeatures, string[] fixedFeatures, bool instrumentHasConnection)
        {
            var volumeControls = InstrumentFeatures.GetVolumeControls(selectableFeatures, fixedFeatures);
            if (!instrumentHasConnection)
            {
                return volumeControls;
            }
            // Connected instruments cannot change control. Example: [A, B] gives [A]; an empty
            // result gives a one-element array holding null.
            return new[] { volumeControls.FirstOrDefault() };
        }

        private InstrumentSelectionManager.InstrumentKey GetDefaultInstrument(InstrumentSelectionManager.FilterResult resultForInstrument)
        {
            // Falls back to the instrument of a disabled family when the lookup has none.
            var defaultInstrument = resultForInstrument?.DefaultInstruments?.Value(side).Instrument;
            if (defaultInstrument == null && instrumentFromDisabledFamily != null)
            {
                defaultInstrument = instrumentFromDisabledFamily;
            }

            return defaultInstrument;
        }

        private InstrumentSelectionManager.InstrumentFilter GetInstrumentFilter(InstrumentSelectionManager.InstrumentKey instrument)
        {
            if (instrument == null)
            {
                return null;
            }

            // Every dimension is pinned to the instrument's single value; a null instrument gives
            // a null filter, which UpdateState treats as selecting none.
            var filter = new InstrumentSelectionManager.InstrumentFilter
            {
                FamilyKey = new[] { instrument.Family },
                BatterySizes = new[] { instrument.InstrumentId.BatterySize() },
                HardwareCapabilities = instrument.InstrumentId.HardwareCapabilities(instrumentSelectionSupport.Value),
                FittingLevels = new[] { instrument.InstrumentId.FittingLevel() },
                Styles = new[] { instrument.InstrumentId.Style() },
                Sides = new[] { side },
                Version = instrument.InstrumentId.ReleasePackageVersionFull()?.ToString()
            };
            return filter;
        }

        private void UpdateSelectionToMatchInstrument(InstrumentSelectionManager.InstrumentKey defaultInstrument, string noneStyle = null)
        {
            if(defaultInstrument == null)
            {
                // When no instrument is available and the current style is not a none style, the
                // style change to NONE, or the given none style, is queued and the method returns.
                if (SelectedStyle == null || !IsNoneStyle(SelectedStyle.StyleId) )
                {
                    suppressExecution++;
                    var styleName = noneStyle ?? NoneStyle;
                    //Invoke to happen after other code is done changing updating selections.
                    InvokeAsync(() =>
                        SelectedStyle = Styles.FirstOrDefault(c => c.StyleId == styleName)
                    );
                    suppressExecution--;

                    // For an inactive family every style except NONE and the extended none styles
                    // is disabled.
                    if (!IsFamilyActive)
                    {
                        List<string> enableList = new List<string>();
                        enableList.Add(NoneStyle);
                        if (extendedNoneStyles != null)
                        {
                            enableList.AddRange(extendedNoneStyles);
                        }
                        foreach (var style in Styles.Where(c =>
                            !enableList.Contains(c.StyleId)))
                        {
                            style.IsEnabled = false;
                        }
                    }

                    return;
                }
            }
            //Invoke to happen after other code is done changing updating selections.
            InvokeAsync(() =>
            UpdateSelectedProperties(defaultInstrument));
        }

        private void UpdateSelectedProperties(InstrumentSelectionManager.InstrumentKey defaultInstrument)
        {
            // Suppressed so each assignment below only stores its value and does not start a
            // lookup or ask for confirmation.
            suppressExecution++;

            var style = defaultInstrument?.InstrumentId.Style();
            if (SelectedStyle == null || SelectedStyle.StyleId != style)
            {
                SelectedStyle = Styles.FirstOrDefault(s => s.StyleId == style);
                // When the style is not listed, its ID is still shown through SelectedStyleId.
                if (SelectedStyle == null && style != null)
                {
                    SelectedStyleId = style;
                }
            }

            var battery = defaultInstrument?.InstrumentId.BatterySize();
            if (SelectedBattery == null || SelectedBattery.FeatureId != battery)
            {
                // A BCX instrument with a 675 battery shows that battery under a different label.
                if (defaultInstrument?.InstrumentId?.Style() == InstrumentFeatures.BCXStyleName && defaultInstrument?.InstrumentId?.BatterySize() == InstrumentFeatures.BatterySize675Name)
                {
                    var smallBatteryItem = Batteries.FirstOrDefault(b => b.FeatureId == battery);
                    smallBatteryItem.LabelKey = "String.HIPC.BatterySize.Size675P";

                    SelectedBattery = smallBatteryItem;
                }
                else
                {
                    SelectedBattery = Batteries.FirstOrDefault(b => b.FeatureId == battery);
                }
                
            }

            var volumeControl = GetVolumeControlToDisplay(defaultInstrument);
            if (SelectedVolumeControl == null || SelectedVolumeControl.FeatureId != volumeControl)
            {
                // Falls back to the first listed control when the wanted one is not listed.
                SelectedVolumeControl = VolumeControls.FirstOrDefault(b => b.FeatureId == volumeControl) ??
                                        VolumeControls.FirstOrDefault();
            }

            var fittingLevel = defaultInstrument?.InstrumentId.FittingLevel();
            if (SelectedFittingLevel == null || SelectedFittingLevel.FeatureId != fittingLevel)
            {
                SelectedFittingLevel = FittingLevels.FirstOrDefault(f => f.FeatureId == fittingLevel);
            }

            var features = defaultInstrument?.InstrumentId.HardwareCapabilities(instrumentSelectionSupport.Value).ToList();

            if (features != null)
            {
                // Grouped so the checkbox group item is checked when the instrument has any
                // push-button capability.
                GroupHIFeatures(features);
                foreach (var item in Features)
                {
                    item.IsChecked = HICapabilitiesContainFeature(features.ToArray(), item.FeatureId);
                }
            }

            suppressExecution--;

            // For an inactive family every style but the current one, or NONE, is disabled.
            if (!IsFamilyActive)
            {
                var styleId = SelectedStyle?.StyleId ?? NoneStyle;
                foreach (var styleItem in Styles.Where(c =>
                    c.StyleId != styleId))
                {
                    styleItem.IsEnabled = false;
                }
            }
        }

        private string GetVolumeControlToDisplay(InstrumentSelectionManager.InstrumentKey defaultInstrument)
        {
            // Starts from the instrument's own control, shown as the push-button group when it is
            // a push button.
            string volumeControl = defaultInstrument?.InstrumentId.VolumeControl();

            if (InstrumentFeatures.IsPushButton(volumeControl))
            {
                volumeControl = PushButtonFeaturesGroupVC;
            }

            // A user's non-NONE choice is kept when the instrument has it; a NONE choice is kept
            // only when the instrument has no control. userJustSelectedVcNone overrides all of
            // this.
            if (SelectedVolumeControl != null)
            {
                if (SelectedVolumeControl.FeatureId != NoneVolumeControl)
                {
                    var instrumentVcs = defaultInstrument?.InstrumentId.VolumeControls();
                    if (HICapabilitiesContainFeature(instrumentVcs, SelectedVolumeControl.FeatureId))
                    {
                        volumeControl = SelectedVolumeControl.FeatureId;
                    }
                }
                else
                {
                    if (volumeControl == null)
                    {
                        volumeControl = SelectedVolumeControl.FeatureId;
                    }
                }
            }

            if (userJustSelectedVcNone)
            {
                volumeControl = NoneVolumeControl;
            }

            return volumeControl;
        }

        private void InvokeAsync(Action action)
        {
            // Posts at normal priority; the action runs later on the UI context, not during this
            // call.
            uiSynchronizationContext.Post(action, DispatcherPriority.Normal);
        }

        private Dictionary<string, bool> GetFilteredAndSortedFeatures(InstrumentSelectionManager.FamilyOverview overview)
        {
            var configuration = configurationManagerSupport.Value.LoadConfigurationDocument<InstrumentSelectionConfiguration>(
                "InstrumentSelectionConfiguration", "CommonUI");

            // Selectable and fixed capabilities are merged without duplicates, grouped, sorted,
            // and all marked visible before the blacklist hides some.
            var features = overview.SelectableCapabilities.AsEnumerable().Concat(overview.FixedCapabilities).Distinct().ToList();
            GroupHIFeatures(features);

            var result = sortingService.Value
                .Sort("Instrument.Features", features, item => item, item => item)
                .ToDictionary(k => k, v => true);

            DisableFeatures(configuration, result);

            return result;
        }

        private static bool AreEqual(StyleItem style, StyleItem otherStyle)
        {
            // Null equals only null; otherwise the item's Equals decides.
            return style == null ? otherStyle == null : style.Equals(otherStyle);
        }

        private static bool AreEqual(InstrumentFeatureItem item1, InstrumentFeatureItem item2)
        {
            return item1 == null ? item2 == null : item1.Equals(item2);
        }

        private void UnGroupFeatures(InstrumentSelectionManager.InstrumentFilter instrumentFilter)
        {
            // Each group ID is replaced by the individual push-button capabilities. Example: [A,
            // "FeaturesGroup.PushButton.CheckBox"] becomes [A] followed by all push-button
            // capabilities. The filter is changed in place.
            if (instrumentFilter.HardwareCapabilities != null && instrumentFilter.HardwareCapabilities.Any(IsFeaturesGroupPushButton))
            {
                instrumentFilter.HardwareCapabilities =
                    instrumentFilter.HardwareCapabilities.Where(hardwareCapability => !IsFeaturesGroupPushButton(hardwareCapability)).ToArray();
                instrumentFilter.HardwareCapabilities =
                    instrumentFilter.HardwareCapabilities.Concat(InstrumentFeatures.PushButtonCapabilities).ToArray();
            }
        }

        private void GroupHIFeaturesVC(List<string> featuresList)
        {
            // Push-button capabilities collapse into one volume control group entry.
            if (featuresList.Any(feature => InstrumentFeatures.PushButtonCapabilities.Contains(feature)))
            {
                featuresList.RemoveAll(vcFeature => InstrumentFeatures.PushButtonCapabilities.Contains(vcFeature));
                featuresList.Add(PushButtonFeaturesGroupVC);
            }
        }
        private void GroupHIFeatures(List<string> featuresList)
        {
            // Same collapse as above, but into the checkbox group ID used by the feature list.
            if (featuresList.Any(feature => InstrumentFeatures.PushButtonCapabilities.Contains(feature)))
            {
                featuresList.RemoveAll(vcFeature => InstrumentFeatures.PushButtonCapabilities.Contains(vcFeature));
                featuresList.Add(PushButtonFeaturesGroup);
            }
        }

        private void DisableFeatures(InstrumentSelectionConfiguration configuration, Dictionary<string, bool> features)
        {
            //Setting [Visible] in [InstrumentSelectionConfiguration.ccxml] to false, in the FeatureItem, hides the HI Feature
            if (configuration?.BlacklistOfFeatures?.Items != null)
            {
                // Blacklist IDs that are not among the features are ignored.
                foreach (var item in configuration.BlacklistOfFeatures.Items)
                {
                    if (features.ContainsKey(item.Id))
                    {
                        features[item.Id] = false;
                    }
                }
            }
        }

        private bool HICapabilitiesContainFeature(string[] capabilities, string featureId)
        {
            if (capabilities == null)
            {
                return false;
            }
            if (capabilities.Contains(featureId))
            {
                return true;
            }
            // Besides exact matches, either group ID matches when any push-button capability is
            // present. Example: capabilities containing a push-button capability match
            // "FeaturesGroup.PushButton".
            return IsFeaturesGroupPushButton(featureId) && capabilities.Intersect(InstrumentFeatures.PushButtonCapabilities).Any();
        }

        internal bool IsExtendedNoneStyle(string styleName)
        {
            // Guards against a null array; null or unknown names are not extended none styles.
            if (extendedNoneStyles == null)
            {
                return false;
            }

            return extendedNoneStyles.Contains(styleName);
        }

        internal bool IsNoneStyle(string styleName)
        {
            // True for the plain NONE style and for any extended none style.
            if (styleName == NoneStyle || IsExtendedNoneStyle(styleName))
            {
                return true;
            }
            
            return false;
        }

        internal bool IsNoneStyleOrNoInstrument(string styleName)
        {
            // A null name counts as no instrument.
            if(styleName == null)
            {
                return true;
            }
            return IsNoneStyle(styleName);
        }

        private bool ChangeAffectsInstrumentSelection()
        {
            // True for any selected style except the plain NONE style, extended none styles
            // included.
            return SelectedStyle != null && SelectedStyle.StyleId != NoneStyle;
        }

        private bool IsFeaturesGroupPushButton(string featureId)
        {
            // StartsWith matches both group IDs, since "FeaturesGroup.PushButton.CheckBox" begins
            // with "FeaturesGroup.PushButton".
            return featureId.StartsWith(PushButtonFeaturesGroupVC);
        }
    }
}
