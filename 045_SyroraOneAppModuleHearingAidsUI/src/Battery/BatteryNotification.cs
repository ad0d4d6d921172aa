/*
 * Builds the title and body text of a hearing-aid battery notification from its model. Title and
 * ContentText each switch on the model's message type, picking a left-side string when Side is
 * Left and otherwise the right-side one. For low battery, the body instead switches on the battery
 * type. The title passes through the injected text converter for bold formatting, while the body
 * is returned as picked and so can be null.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications;

namespace Syrora.OneApp.Module.HearingAids.UI.Battery {
	public class BatteryNotification : Notification<BatteryNotificationModel> {
		private readonly ITextConverter _textConverter;

		/// <summary>
		/// Recomputed from the current Model on every read; TenPercent, an unmatched type or a null
		/// Model gives null here.
		/// </summary>
		public override string ContentText => this.GetNotificationMessage();

		public override string Title {
			get {
				// Any side other than Left, including a null Model, falls to the right-side
				// string; an unmatched or null type yields an empty string, which is still handed
				// to the converter.
				return _textConverter.ConvertForBoldText(Model?.BatteryNotificationTypeForMessage switch {
					BatteryNotificationTypeForMessage.FiftyPercent when Model?.Side == Side.Left => Strings.BatteryNotification_FiftyPercentLeftInLeftHi,
					BatteryNotificationTypeForMessage.FiftyPercent => Strings.BatteryNotification_FiftyPercentLeftInRightHi,
					BatteryNotificationTypeForMessage.ThirtyPercent when Model?.Side == Side.Left => Strings.BatteryNotification_ThirtyPercentLeftInLeftHi,
					BatteryNotificationTypeForMessage.ThirtyPercent => Strings.BatteryNotification_ThirtyPercentLeftInRightHi,
					BatteryNotificationTypeForMessage.TwentyPercent when Model?.Side == Side.Left => Strings.BatteryNotification_TwentyPercentLeftInLeftHi,
					BatteryNotificationTypeForMessage.TwentyPercent => Strings.BatteryNotification_TwentyPercentLeftInRightHi,
					BatteryNotificationTypeForMessage.TenPercent when Model?.Side == Side.Left => Strings.BatteryNotification_TenPercentLeftInLeftHi,
					BatteryNotificationTypeForMessage.TenPercent => Strings.BatteryNotification_TenPercentLeftInRightHi,
					BatteryNotificationTypeForMessage.LowBattery when Model?.Side == Side.Left => Strings.BatteryNotification_LowBatteryInLeftHiHeader,
					BatteryNotificationTypeForMessage.LowBattery => Strings.BatteryNotification_LowBatteryInRightHiHeader,
					_ => string.Empty,
				});
			}
		}

		private string? GetNotificationMessage() {
			// Unlike Title, TenPercent has no body text. LowBattery ignores Side and nests a
			// second switch on battery type, so left and right low-battery alerts share one
			// description per type.
			return Model?.BatteryNotificationTypeForMessage switch {
				BatteryNotificationTypeForMessage.FiftyPercent when Model?.Side == Side.Left => Strings.BatteryNotification_FiftyPercentLeftInLeftHiDescription,
				BatteryNotificationTypeForMessage.FiftyPercent => Strings.BatteryNotification_FiftyPercentLeftInRightHiDescription,
				BatteryNotificationTypeForMessage.ThirtyPercent when Model?.Side == Side.Left=> Strings.BatteryNotification_ThirtyPercentLeftInLeftHiDescription,
				BatteryNotificationTypeForMessage.ThirtyPercent => Strings.BatteryNotification_ThirtyPercentLeftInRightHiDescription,
				BatteryNotificationTypeForMessage.TwentyPercent when Model?.Side == Side.Left => Strings.BatteryNotification_TwentyPercentLeftInLeftHiDescription,
				BatteryNotificationTypeForMessage.TwentyPercent => Strings.BatteryNotification_TwentyPercentLeftInRightHiDescription,
				BatteryNotificationTypeForMessage.TenPercent => null,
				BatteryNotificationTypeForMessage.LowBattery => Model?.BatteryType switch {
					BatteryType.Disposable => Strings.BatteryNotification_LowBatteryDisposableDescription,
					BatteryType.Rechargeable => Strings.BatteryNotification_LowBatteryRechargeableDescription,
					_ => null,
				},
				_ => null,
			};
		}

		/// <summary>
		/// The converter is stored as given; Title calls it on every read.
		/// </summary>
		public BatteryNotification(ITextConverter textConverter) {
			_textConverter = textConverter;
		}
	}
}
