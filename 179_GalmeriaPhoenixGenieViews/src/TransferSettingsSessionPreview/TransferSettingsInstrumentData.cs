/*
 * Holds the display values for one instrument in the transfer-settings preview. Every property
 * except SerialNumber keeps its value in the base class's backing store through GetBackingValue
 * and SetBackingValue.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.GenieViews.Acoustics;

namespace Galmeria.Phoenix.GenieViews.TransferSettingsSessionPreview {
	public class TransferSettingsInstrumentData : PhoenixLanguageAwareBase {
		public string FamilyName {
			get => GetBackingValue<string>();
			set => SetBackingValue(value);
		}

		public string StyleName {
			get => GetBackingValue<string>();
			set => SetBackingValue(value);
		}

		public string FittingLevel {
			get => GetBackingValue<string>();
			set => SetBackingValue(value);
		}

		public string SerialNumberLine {
			get => GetBackingValue<string>();
			set => SetBackingValue(value);
		}

		/// <summary>
		/// The setter sees only whole-array assignments; changing one element of the existing array
		/// does not pass through SetBackingValue.
		/// </summary>
		public string[] SelectedAcoustics {
			get => GetBackingValue<string[]>();
			set => SetBackingValue(value);
		}
		public AcousticsFunctionsSideData AcousticsFunctionsSideData {
			get => GetBackingValue<AcousticsFunctionsSideData>();
			set => SetBackingValue(value);
		}

		public string ImageViewName {
			get => GetBackingValue<string>();
			set => SetBackingValue(value);
		}

		public string GraphViewName {
			get => GetBackingValue<string>();
			set => SetBackingValue(value);
		}

		/// <summary>
		/// Unlike its neighbours this is a plain auto-property, so assigning it makes no
		/// SetBackingValue call.
		/// </summary>
		public string SerialNumber { get; set; }

		public bool IsTemporarySession {
			get => GetBackingValue<bool>();
			set => SetBackingValue(value);
		}

		public bool IsDemoFlexInstrument {
			get => GetBackingValue<bool>();
			set => SetBackingValue(value);
		}
	}
}
