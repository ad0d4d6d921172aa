/*
 * Holds the session text and the per-side instruments for the source side of the preview in
 * get-only properties, and the constructor throws ArgumentNullException if either argument is
 * null.
 */
using System;

namespace Galmeria.Phoenix.GenieViews.TransferSettingsSessionPreview {
	public class TransferSettingsSourcePreviewData {
		public TransferSettingsSourcePreviewData(Sideable<TransferSettingsInstrumentData> previousInstruments, string sessionInfo) {
			SessionInfo = sessionInfo ?? throw new ArgumentNullException(nameof(sessionInfo));
			Instruments = previousInstruments ?? throw new ArgumentNullException(nameof(previousInstruments));
		}
		public string SessionInfo { get; }
		public Sideable<TransferSettingsInstrumentData> Instruments { get; }
	}
}
