/*
 * Loads a fitting session's acoustics setup, keeps an editable per-side copy, and builds one
 * AcousticsFunctionsSideData per side whose callback writes the chosen option back to the
 * acoustics manager. Picking an option that no listed function currently has selected blocks the
 * "AcousticsView" element in the "TransferSettings" navigation context and calls the caller's
 * callback. A matching AcousticsChangedEvent reloads that side and releases the element again.
 * InitializeAcoustics must run before events arrive, since the handler works on CurrentAcoustics
 * and SideData.
 */
using System;
using System.Linq;

using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

using Galmeria.Phoenix.Composition;

using Galmeria.Phoenix.GenieViews.Acoustics;

using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews.SelectableAcoustics {
	[Export(typeof(SelectableAcousticsData))]
	public class SelectableAcousticsData : PhoenixLanguageAwareBase {
		private readonly Lazy<IAcousticsManager> acousticsManager;
		private readonly Lazy<INavigationManager> navigationManager;
		private readonly Lazy<ISortingService> sortingService;
		private readonly Lazy<ISelectionSupport> selectionSupport;
		/// <summary>
		/// Kept across calls so that later calls and the event handler still use the last non-null
		/// session id.
		/// </summary>
		private string temporarySessionId;
		private Action onAcousticsOptionChanged;
		private bool zentatraEnabled;
		private readonly string navigationManagerContext = "TransferSettings";

		[ImportingConstructor]
		public SelectableAcousticsData(Lazy<IAcousticsManager> acousticsManager, Lazy<INavigationManager> navigationManager,
			Lazy<ISortingService> sortingService, Lazy<ISelectionSupport> selectionSupport,
			Lazy<IEventAggregator> eventAggregator) : base(eventAggregator) =>
			(this.acousticsManager, this.navigationManager, this.sortingService, this.selectionSupport) =
			(acousticsManager, navigationManager, sortingService, selectionSupport);

		public Sideable<AcousticsSetup> InitialAcoustics { get; set; }

		public Sideable<AcousticsSetup> CurrentAcoustics { get; set; }

		public ObservableSideable<AcousticsFunctionsSideData> SideData
		{
			get => GetBackingValue<ObservableSideable<AcousticsFunctionsSideData>>();
			set => SetBackingValue(value);
		}

		public void SubscribeToEvents() {
			SubscribeToEvent<AcousticsChangedEvent>(OnAcousticsChanged);
		}

		public void UnsubscribeFromEvents() {
			UnsubscribeFromEvent<AcousticsChangedEvent>(OnAcousticsChanged);
		}

		public void InitializeAcoustics(string temporarySessionId, Action onAcousticsOptionChanged = null, bool zentatraEnabled = false) {

			// A null argument keeps the stored id: a first call with "abc" followed by a call with
			// null still loads "abc", while a first call with null returns before touching any
			// state.
			if (temporarySessionId != null) {
				this.temporarySessionId = temporarySessionId;
			}

			if (this.temporarySessionId == null) {
				return;
			}

			this.onAcousticsOptionChanged = onAcousticsOptionChanged;
			this.zentatraEnabled = zentatraEnabled;

			InitialAcoustics = acousticsManager.Value.GetAcousticsSetup(this.temporarySessionId);

			// A new Sideable holds the same Left and Right values, so assigning a side later
			// replaces the entry here and leaves InitialAcoustics unchanged.
			CurrentAcoustics = new Sideable<AcousticsSetup> {
				Left = InitialAcoustics.Left,
				Right = InitialAcoustics.Right,
			};

			SideData = new ObservableSideable<AcousticsFunctionsSideData> {
				Left = SetupSideData(CurrentAcoustics.Left, StrictSide.Left, zentatraEnabled),
				Right = SetupSideData(CurrentAcoustics.Right, StrictSide.Right, zentatraEnabled)
			};
		}

		private AcousticsFunctionsSideData SetupSideData(AcousticsSetup sideSetup, StrictSide side, bool zentatraEnabled = false) {
			// On the first call SideData is null and a new object is made; later calls reuse the
			// existing side object and run Setup on it again.
			var sideData = (SideData?[side]) ?? new AcousticsFunctionsSideData(sortingService, selectionSupport);
			sideData.Setup(option => {
				// SideData is read when the option is chosen, not when Setup runs, so the check
				// sees whatever object holds that side at that moment.
				if (!SideData[side].AcousticsFunctions.Any(af => af.SelectedItem.Id == option.Value)) {
					navigationManager.Value.BlockElements(new[] { "AcousticsView" }, navigationManagerContext);
					
					onAcousticsOptionChanged?.Invoke();
				}

				// The option is stored whether or not the view was blocked.
				acousticsManager.Value.SetAcousticOption(temporarySessionId, side, option);
			}, sideSetup, side, zentatraEnabled);
			return sideData;
		}

		
		private void OnAcousticsChanged(AcousticsChangedEvent e) {
			if (e.FittingSessionId != temporarySessionId) {
				return;
			}

			// Only the side named in the event is reloaded; the other side keeps its current setup
			// and side data.
			CurrentAcoustics.Assign(e.Side, acousticsManager.Value.GetAcousticsSetup(temporarySessionId, e.Side));
			
			// Setup acoustics options
			SideData[e.Side] = SetupSideData(CurrentAcoustics.Value(e.Side), e.Side, zentatraEnabled);

			// Releases the block set by the option callback once the manager reports the new
			// setup.
			navigationManager.Value.ReleaseElements(new[] { "AcousticsView" }, navigationManagerContext);
		}

		[ImportingFactory]
		public delegate SelectableAcousticsData Factory();
	}
}
