/*
 * Holds the target side of the transfer-settings preview: the per-side instruments, the acoustics
 * selection data, and an IsActive flag that follows TransferSettingsStateChangedEvent.
 * SubscribeToEvents must be called before IsActive tracks the state, and UnsubscribeFromEvents
 * stops the tracking.
 */
using System;

using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
using Galmeria.Phoenix.GenieViews.SelectableAcoustics;

namespace Galmeria.Phoenix.GenieViews.TransferSettingsSessionPreview {
	public class TransferSettingsTargetPreviewData : PhoenixLanguageAwareBase {
		/// <summary>
		/// Both arguments are required; a null for either throws ArgumentNullException before any
		/// property is set.
		/// </summary>
		public TransferSettingsTargetPreviewData(ObservableSideable<TransferSettingsInstrumentData> instruments, SelectableAcousticsData selectableAcousticsData) {
			Instruments = instruments ?? throw new ArgumentNullException(nameof(instruments));
			SelectableAcousticsData = selectableAcousticsData ?? throw new ArgumentNullException(nameof(selectableAcousticsData));
		}

		/// <summary>
		/// Leaves Instruments and SelectableAcousticsData at their defaults until a caller assigns
		/// them through the setters.
		/// </summary>
		public TransferSettingsTargetPreviewData(System.Lazy<IEventAggregator> eventAggregator) : base(eventAggregator) {
		}

		public void SubscribeToEvents() {
			SubscribeToEvent<TransferSettingsStateChangedEvent>(OnTransferSettingsStateChanged);
		}

		public void UnsubscribeFromEvents() {
			UnsubscribeFromEvent<TransferSettingsStateChangedEvent>(OnTransferSettingsStateChanged);
		}

		public bool IsActive {
			get => GetBackingValue<bool>();
			set => SetBackingValue(value);
		}

		public ObservableSideable<TransferSettingsInstrumentData> Instruments {
			get => GetBackingValue<ObservableSideable<TransferSettingsInstrumentData>>();
			set => SetBackingValue(value);
		}

		public SelectableAcousticsData SelectableAcousticsData {
			get => GetBackingValue<SelectableAcousticsData>();
			set => SetBackingValue(value);
		}

		private void OnTransferSettingsStateChanged(TransferSettingsStateChangedEvent e) {
			// Any state other than Unavailable makes the view active.
			IsActive = e.State != TransferSettingsState.Unavailable;
		}
	}
}
