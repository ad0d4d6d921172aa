/*
 * Shows the current client's audiograms as selectable preview items and lets the user choose which
 * audiogram the active fitting session uses. ConfigureViewModel must run before Initialize,
 * because item creation reads both the aspect-ratio provider and the supported curve types it
 * stores. Initialize then builds every item from the office client manager and checks the one
 * whose id matches the session's active audiogram. A NewAudiogramAvailableEvent replaces or
 * appends the latest audiogram and re-syncs the check marks. Choosing an unchecked item loads it
 * into the session and then either publishes a represcription suggestion for the affected sides
 * or, when no side is affected, may request in-situ confirmation during fine-tuning.
 */
using System;
using System.Windows;
using System.Linq;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.BusinessLogicOrchestrator;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
// using Galmeria.Phoenix.BusinessLogic.ReprescribeManager;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.CommonUI.Support.AudiogramSelector
{
    [Export(typeof(AudiogramSelectorViewModel), IsSingleton = false)]
    public class AudiogramSelectorViewModel : PhoenixViewModelBase, ILoggable
    {
        #region < Fields >

        /// <summary>
        /// The services are held as Lazy, so none of them is resolved until its Value is first read
        /// by one of the methods below.
        /// </summary>
        private readonly Lazy<IOfficeClientManager> _officeClientManager;
        private readonly Lazy<IFittingSupport> _fittingSupport;
        private readonly Lazy<ISessionManager> _sessionManager;
        private readonly Lazy<IDisplayDateTimeProvider> _displayDateTimeProvider;
        private readonly Lazy<IBusinessLogicOrchestrator> _businessLogicOrchestrator;
        private readonly Lazy<IClinicalDataManager> _clinicalDataManager;
        private readonly Lazy<IInstrumentSelectionManager> _instrumentSelectionManager;
        private readonly Lazy<IInsituConfirmationService> _insituConfirmationService;
        /// <summary>
        /// This is set by ConfigureViewModel. Curves are always added in the order AC, BC, UCL
        /// whatever the order of this array, and a type missing from it gets no curve.
        /// </summary>
        private AudiogramType[] _supportedCurves;
        /// <summary>
        /// This is an optional import and may be null, which is why Logging checks it.
        /// </summary>
        private readonly Lazy<ILogging<AudiogramSelectorViewModel>> _logging;
        /// <summary>
        /// This is backed by the set-once AspectRatioProvider property and is non-null only after
        /// ConfigureViewModel.
        /// </summary>
        private IAspectRatioProvider _aspectRatioProvider;

        #endregion < Fields >

        #region < Logging >

        /// <summary>
        /// Returns null when no logger was injected, because the constructor parameter defaults to
        /// null.
        /// </summary>
        public ILogging Logging { get { return _logging == null ? null : _logging.Value; } }

        #endregion < Logging >

        #region < Properties >

        /// <summary>
        /// Load replaces the whole contents through Reset, while a new audiogram edits the
        /// collection in place by replacing or appending a single item.
        /// </summary>
        public UICollection<AudiogramSelectorItem> AudiogramSelectorItems { get; set; } = new UICollection<AudiogramSelectorItem>();

        /// <summary>
        /// The setter works only once: a second assignment logs a warning and is ignored, so the
        /// first provider stays subscribed. The value must be non-null because Initialize is called
        /// on it immediately. CleanupAfterClosing, UnsubscribeFromEvents and GetAudiogramFormat all
        /// dereference this property without a check.
        /// </summary>
        private IAspectRatioProvider AspectRatioProvider
        {
            get { return _aspectRatioProvider; }

            set
            {
                if (_aspectRatioProvider != null)
                {
                    this.Log().Warn("Tried to set AspectRatioProvider when it was already set before");
                    return;
                }
                _aspectRatioProvider = value;
                _aspectRatioProvider.Initialize();
                _aspectRatioProvider.AspectRatioChanged += OnAspectRatioChanged;
            }
        }

        #endregion < Properties >

        #region < Constructors >

        /// <summary>
        /// The constructor only stores the lazy services, so no service is resolved or called
        /// during construction.
        /// </summary>
        [ImportingConstructor]
        public AudiogramSelectorViewModel(IViewModelSupport viewModelSupport, Lazy<IOfficeClientManager> officeClientManager, Lazy<IFittingSupport> fittingSupport,
                                          Lazy<ISessionManager> sessionManager, Lazy<IDisplayDateTimeProvider> displayDateTimeProvider, Lazy<IBusinessLogicOrchestrator> businessLogicOrchestrator,
                                          Lazy<IClinicalDataManager> clinicalDataManager, Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
                                          Lazy<IInsituConfirmationService> inSituConfirmationService,
                                          [Instance(IsOptional = true)] Lazy<ILogging<AudiogramSelectorViewModel>> logging = null)
            : base(viewModelSupport)
        {
            _logging = logging;

            _officeClientManager = officeClientManager;
            _fittingSupport = fittingSupport;
            _sessionManager = sessionManager;
            _displayDateTimeProvider = displayDateTimeProvider;
            _businessLogicOrchestrator = businessLogicOrchestrator;
            _clinicalDataManager = clinicalDataManager;
            _instrumentSelectionManager = instrumentSelectionManager;
            _insituConfirmationService = inSituConfirmationService;
        }

        #endregion < Constructors >

        /// <summary>
        /// Because supportedCurves is a params array, a call with no types stores an empty array
        /// and every item gets empty curve collections. For example, passing Ac and Ucl gives each
        /// side two curves, AC and then UCL.
        /// </summary>
        public void ConfigureViewModel(IAspectRatioProvider aspectRatioProvider, params AudiogramType[] supportedCurves)
        {
            AspectRatioProvider = aspectRatioProvider;
            _supportedCurves = supportedCurves;
        }

        #region < Overrides >

        /// <summary>
        /// The items are loaded after base initialization, which requires ConfigureViewModel to
        /// have run already, since LoadAudiogramSelectorItems reads _supportedCurves and the
        /// provider.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            LoadAudiogramSelectorItems();
        }

        /// <summary>
        /// This releases the provider that was initialized in the AspectRatioProvider setter.
        /// </summary>
        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();

            AspectRatioProvider.Uninitialize();
        }

        #endregion < Overrides >

        #region < Event Subscription >

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<NewAudiogramAvailableEvent>(OnNewAudiogramAvailableEvent);
        }

        /// <summary>
        /// This detaches the aspect-ratio handler attached in the AspectRatioProvider setter, which
        /// is needed because that subscription is not made in SubscribeToEvents.
        /// </summary>
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<NewAudiogramAvailableEvent>(OnNewAudiogramAvailableEvent);
            AspectRatioProvider.AspectRatioChanged -= OnAspectRatioChanged;

        }

        #endregion < Event Subscription >

        #region < Methods >

        /// <summary>
        /// Builds an item for every audiogram of the fitting client and checks the item matching
        /// the session's active audiogram id. The check is applied before Reset, so the collection
        /// is published already in its checked state. SingleOrDefault throws if two audiograms
        /// share the active id. If no item matches, nothing is checked and a warning is logged.
        /// </summary>
        private void LoadAudiogramSelectorItems()
        {
            OfficeClientId clientId = _fittingSupport.Value.ClientId;

            AudiogramSelectorItem[] audiogramSelectorItems = _officeClientManager.Value
                                                                                 .GetAllAudiograms(clientId)
                                                                                 .ToArray()
                                                                                 .Select(x => CreateAudiogramSelectorItem(x))
                                                                                 .ToArray();
            String activeAudiogramId = _sessionManager.Value.GetActiveOfficeAudiogramId(ActiveFittingSessionId);

            AudiogramSelectorItem activeAudiogramSelectorItem = audiogramSelectorItems.SingleOrDefault(a => a.Id == activeAudiogramId);

            if (activeAudiogramSelectorItem != null)
            {
                activeAudiogramSelectorItem.SelectCommand.IsChecked = true;
            }
            else
            {
                this.Log().Warn("Single audiogram with id " + activeAudiogramId + " was not found in audiogramsData");
            }

            AudiogramSelectorItems.Reset(audiogramSelectorItems);
        }

        /// <summary>
        /// The client's latest audiogram is fetched again instead of being taken from the event. An
        /// item with the same id is replaced at its existing index, so the list order is kept;
        /// otherwise the new item is appended at the end.
        /// </summary>
        private void OnNewAudiogramAvailableEvent(NewAudiogramAvailableEvent e)
        {
            var clientId = _fittingSupport.Value.ClientId;
            var clientAudiogram = _officeClientManager.Value.LoadLatestAudiogram(clientId);
            var newAudiogramItem = CreateAudiogramSelectorItem(clientAudiogram);

            AudiogramSelectorItem oldAudiogramItem;
            if (TryGetAudiogramSelectorItem(newAudiogramItem.Id, out oldAudiogramItem))
            {
                var index = AudiogramSelectorItems.IndexOf(oldAudiogramItem);
                AudiogramSelectorItems[index] = newAudiogramItem;
            }
            else
            {
                AudiogramSelectorItems.Add(newAudiogramItem);
            }

            // The new item is created unchecked, and the session's active audiogram may have
            // changed, so all the check marks are recomputed.
            SetSelectedAudiogram();
        }

        /// <summary>
        /// Clears every check mark and then checks only the item whose id matches the session's
        /// active audiogram. If there is no match, all items stay unchecked and, unlike at load, no
        /// warning is logged.
        /// </summary>
        private void SetSelectedAudiogram()
        {
            AudiogramSelectorItems.ForEach(x => x.SelectCommand.IsChecked = false);
            string activeAudiogramId = _sessionManager.Value.GetActiveOfficeAudiogramId(ActiveFittingSessionId);
            AudiogramSelectorItem activeAudiogramSelectorItem = AudiogramSelectorItems.SingleOrDefault(a => a.Id == activeAudiogramId);

            if (activeAudiogramSelectorItem != null)
            {
                activeAudiogramSelectorItem.SelectCommand.IsChecked = true;
            }
        }

        /// <summary>
        /// The select command's closure captures this audiogram's id. The format string is read
        /// from the provider at creation time and is refreshed later only by OnAspectRatioChanged.
        /// </summary>
        private AudiogramSelectorItem CreateAudiogramSelectorItem(OfficeAudiogramData officeAudiogram)
        {
            return new AudiogramSelectorItem
            {
                Id = officeAudiogram.Id,
                ModificationDate = CreateAudiogramModificationDate(officeAudiogram.CreationDate),
                LeftCurves = CreateAudiogramCurves(StrictSide.Left, officeAudiogram.Audiogram.Left),
                RightCurves = CreateAudiogramCurves(StrictSide.Right, officeAudiogram.Audiogram.Right),
                AudiogramFormat = GetAudiogramFormat(),
                SelectCommand = new UICommand(() => ExecuteSelectCommand(officeAudiogram.Id))
            };
        }

        /// <summary>
        /// The result can contain null entries, because CreateAudiogramCurve returns null for
        /// missing data and that value is still added to the collection.
        /// </summary>
        private UICollection<GraphPreviewCurve> CreateAudiogramCurves(StrictSide side, OfficeAudiogramSet officeAudiogramSet)
        {
            UICollection<GraphPreviewCurve> audiogramCurves = new UICollection<GraphPreviewCurve>();

            if (_supportedCurves.Contains(AudiogramType.Ac))
            {
                audiogramCurves.Add(CreateAudiogramCurve(side, AudiogramType.Ac, officeAudiogramSet.ACAudiogram));
            }

            if (_supportedCurves.Contains(AudiogramType.Bc))
            {
                audiogramCurves.Add(CreateAudiogramCurve(side, AudiogramType.Bc, officeAudiogramSet.BCAudiogram));
            }

            if (_supportedCurves.Contains(AudiogramType.Ucl))
            {
                audiogramCurves.Add(CreateAudiogramCurve(side, AudiogramType.Ucl, officeAudiogramSet.UCLAudiogram));
            }

            return audiogramCurves;
        }

        /// <summary>
        /// This uses FirstOrDefault, so with duplicate ids it returns the first match instead of
        /// throwing as SingleOrDefault does elsewhere in this class.
        /// </summary>
        private bool TryGetAudiogramSelectorItem(string audiogramId, out AudiogramSelectorItem audiogramSelectorItem)
        {
            audiogramSelectorItem = AudiogramSelectorItems.FirstOrDefault(X => X.Id == audiogramId);
            return (audiogramSelectorItem != null);
        }

        /// <summary>
        /// Clicking an item that is already checked returns early, so the session does not reload
        /// that audiogram and no represcription is suggested again. Otherwise exactly the chosen
        /// item is checked, the audiogram is loaded into the active session, and only then are the
        /// sides needing represcription computed from the loaded data.
        /// </summary>
        private void ExecuteSelectCommand(string audiogramId)
        {
            var currentlySelectedAudiogram = AudiogramSelectorItems.SingleOrDefault(i => i.Id == audiogramId);
            if (currentlySelectedAudiogram.SelectCommand.IsChecked)
            {
                return;
            }

            AudiogramSelectorItems.ForEach(i => { i.SelectCommand.IsChecked = (i.Id == audiogramId); });
            var clientId = _fittingSupport.Value.ClientId.ToString();
            _sessionManager.Value.LoadAudiogram(ActiveFittingSessionId, clientId, audiogramId);
            RaiseReprescriptionSuggested(clientId);
        }

        /// <summary>
        /// Returns null when the audiogram, its frequencies or its values are missing. Values are
        /// indexed in parallel with Frequencies, so they must be at least as long. A frequency that
        /// is not in AudiologicalConstants.Frequencies is dropped together with its value, so a
        /// three-point audiogram with one such frequency yields two points. The curve name joins
        /// its parts, for example "AudiogramAcLeft" for type Ac on side Left.
        /// </summary>
        private GraphPreviewCurve CreateAudiogramCurve(StrictSide side, AudiogramType type, OfficeAudiogram audiogram)
        {
            if (audiogram == null || audiogram.Frequencies == null || audiogram.Values == null)
            {
                return null;
            }

            var points = new List<System.Windows.Point>();
            for (int i = 0; i < audiogram.Frequencies.Length; i++)
            {
                if (AudiologicalConstants.Frequencies.Contains(audiogram.Frequencies[i]))
                {
                    points.Add(new System.Windows.Point { X = audiogram.Frequencies[i], Y = audiogram.Values[i] });
                }
            }

            return new GraphPreviewCurve(string.Concat("Audiogram", type.ToString(), side.ToString()), points);
        }

        private string CreateAudiogramModificationDate(DateTime dateTime)
        {
            // Date only (includeTime false), formatted as given.
            return _displayDateTimeProvider.Value.ToShortDateString(dateTime, false); // returns localized modification date
        }

        private void SetAudiogramFormat(string audiogramFormat)
        {
            AudiogramSelectorItems.ForEach(i => { i.AudiogramFormat = audiogramFormat; });
        }

        /// <summary>
        /// When the aspect ratio changes, the format is recomputed once and written to every item
        /// that is currently listed.
        /// </summary>
        private void OnAspectRatioChanged(object sender, EventArgs e)
        {
            var audiogramFormat = GetAudiogramFormat();
            SetAudiogramFormat(audiogramFormat);
        }

        /// <summary>
        /// This reads the Y-axis ratio for the "Audiogram" graph from the provider, so it requires
        /// ConfigureViewModel to have run.
        /// </summary>
        private string GetAudiogramFormat()
        {
            return AspectRatioProvider.AspectRatio(AxisType.Y, "Audiogram");
        }

        /// <summary>
        /// If no side needs represcription, the flow falls through to the in-situ confirmation
        /// check. Otherwise each affected side is assigned all user programs, and a single event
        /// carrying one AudiogramChange case is published; for example, when both sides are
        /// affected, both are mapped to ProgramSlots.AllUserPrograms.
        /// </summary>
        private void RaiseReprescriptionSuggested(string clientId)
        {
            StrictSide[] sidesToReprescribe = _businessLogicOrchestrator.Value.GetSidesToReprescribeDueToAudiogramChange(ActiveFittingSessionId, clientId, loadLatestAudiogram: false); // the selected audiogram was just loaded

            if (!sidesToReprescribe.Any())
            {
                DisplayInSituConfirmationIfNeeded();
                return;
            }

            Sideable<ProgramSlot[]> representedSlots = new Sideable<ProgramSlot[]>();
            foreach (StrictSide side in sidesToReprescribe)
            {
                representedSlots.Assign(side, ProgramSlots.AllUserPrograms);
            }

            PublishEvent<ReprescriptionSuggestedEvent>(new ReprescriptionSuggestedEvent
            {
                FittingSessionId = ActiveFittingSessionId,
                ReprescriptionCases = new ReprescriptionCases
                {
                    Represcriptions = new[] { new ReprescriptionCase(ReprescriptionCause.AudiogramChange, representedSlots) }
                }
            });
        }

        /// <summary>
        /// This acts only during fine-tuning, and requests confirmation only when every side
        /// selected in the instrument snapshot uses the in-situ audiogram setting. All on an empty
        /// sequence returns true, so a snapshot with no sides also triggers the request.
        /// </summary>
        private void DisplayInSituConfirmationIfNeeded()
        {
            if (!_fittingSupport.Value.IsInFineTuning)
            {
                return;
            }

            var sidesSelectedForFT = _instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(ActiveFittingSessionId).StrictSides();
            if (sidesSelectedForFT.All(side => _clinicalDataManager.Value.GetUseInSituAudiogramSetting(ActiveFittingSessionId, side)))
            {
                _insituConfirmationService.Value.RequestConfirmation(true);
            }
        }

        #endregion < Methods >
    }
}
