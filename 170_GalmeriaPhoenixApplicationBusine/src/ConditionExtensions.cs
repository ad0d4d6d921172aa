/*
 * Extension helpers for conditions: one tests whether the transfer-settings variant is available,
 * the other compares an instrument's generation string with a version.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
	internal static class ConditionExtensions
	{
		internal static bool HasTransferSettingsFsvm(this IQueryVariabilityModel variabilityModel)
		{
			// Any variant other than the NotAvailable value counts as available.
			return variabilityModel.GetVariant("FSVM.TransferSettings") != "FSVM.TransferSettings.NotAvailable";
		}

		/// <summary>
		/// Version.Compare
		/// </summary>
		public static bool IsGenerationOrLater(this InstrumentKey instrument, global::System.Version compareToVersion)
		{
			// Version compares numeric components one by one: "7.10" >= 7.2 is true because 10 >
			// 2, and "7.2.1" >= 7.2 is also true. An unparsable string throws.
			return global::System.Version.Parse(instrument.InstrumentGeneration) >= compareToVersion;
		}
	}
}
