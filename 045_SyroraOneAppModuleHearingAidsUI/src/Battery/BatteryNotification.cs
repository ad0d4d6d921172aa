using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications;

namespace Syrora.OneApp.Module.HearingAids.UI.Battery {
	/// <summary>
	/// Notification for one battery warning, built from the warning kind, the ear and the battery
	/// kind held in the model.
	/// </summary>
	public class BatteryNotification : Notification<BatteryNotificationModel> {
		private readonly ITextConverter _textConverter;

		public override string ContentText => this.GetNotificationMessage();

		public override string Title {
			get {
				// Each guarded arm must come before its unguarded twin; any side other than Left,
				// null included, gets the right-ear text. A null model or unlisted kind gives an
				// empty title.
				return _textConverter.ConvertForBoldText(Model?.BatteryNotificationTypeForMessage switch {
					BatteryNotificationTypeForMessage.FiftyPercentInBothHiHi when Model?.Side == Side.Left => Strings.BatteryNotification_FiftyPercentLeftInLeftHi,
					BatteryNotificationTypeForMessage.FiftyPercentInBothHiHi => Strings.BatteryNotification_FiftyPercentLeftInRightHi,
					BatteryNotificationTypeForMessage.ThirtyPercentInBothHiHi when Model?.Side == Side.Left => Strings.BatteryNotification_ThirtyPercentLeftInLeftHi,
					BatteryNotificationTypeForMessage.ThirtyPercentInBothHiHi => Strings.BatteryNotification_ThirtyPercentLeftInRightHi,
					BatteryNotificationTypeForMessage.TwentyPercentInBothHiHi when Model?.Side == Side.Left => Strings.BatteryNotification_TwentyPercentLeftInLeftHi,
					BatteryNotificationTypeForMessage.TwentyPercentInBothHiHi => Strings.BatteryNotification_TwentyPercentLeftInRightHi,
					BatteryNotificationTypeForMessage.TenPercentInBothHiHi when Model?.Side == Side.Left => Strings.BatteryNotification_TenPercentLeftInLeftHi,
					BatteryNotificationTypeForMessage.TenPercentInBothHiHi => Strings.BatteryNotification_TenPercentLeftInRightHi,
					BatteryNotificationTypeForMessage.DisposableDead when Model?.Side == Side.Left => Strings.BatteryNotification_LowBatteryInLeftHiHeader,
					BatteryNotificationTypeForMessage.DisposableDead => Strings.BatteryNotification_LowBatteryInRightHiHeader,
					_ => string.Empty,
				});
			}
		}

		/// <summary>
		/// Ten percent warnings and unknown kinds return null, so they carry a title with no
		/// description.
		/// </summary>
		private string? GetNotificationMessage() {
			// A dead battery is worded by battery kind rather than by ear; an unknown battery kind
			// yields null.
			return Model?.BatteryNotificationTypeForMessage switch {
				BatteryNotificationTypeForMessage.FiftyPercentInBothHiHi when Model?.Side == Side.Left => Strings.BatteryNotification_FiftyPercentLeftInLeftHiDescription,
				BatteryNotificationTypeForMessage.FiftyPercentInBothHiHi => Strings.BatteryNotification_FiftyPercentLeftInRightHiDescription,
				BatteryNotificationTypeForMessage.ThirtyPercentInBothHiHi when Model?.Side == Side.Left=> Strings.BatteryNotification_ThirtyPercentLeftInLeftHiDescription,
				BatteryNotificationTypeForMessage.ThirtyPercentInBothHiHi => Strings.BatteryNotification_ThirtyPercentLeftInRightHiDescription,
				BatteryNotificationTypeForMessage.TwentyPercentInBothHiHi when Model?.Side == Side.Left => Strings.BatteryNotification_TwentyPercentLeftInLeftHiDescription,
				BatteryNotificationTypeForMessage.TwentyPercentInBothHiHi => Strings.BatteryNotification_TwentyPercentLeftInRightHiDescription,
				BatteryNotificationTypeForMessage.TenPercentInBothHiHi => null,
				BatteryNotificationTypeForMessage.DisposableDead => Model?.BatteryType switch {
					BatteryType.Disposable => Strings.BatteryNotification_LowBatteryDisposableDescription,
					BatteryType.Rechargeable => Strings.BatteryNotification_LowBatteryRechargeableDescription,
					_ => null,
				},
				_ => null,
			};
		}

		/// <summary>
		/// The converter is used for every read of Title, which is rebuilt from the current model
		/// each time.
		/// </summary>
		public BatteryNotification(ITextConverter textConverter) {
			_textConverter = textConverter;
		}
	}
}
