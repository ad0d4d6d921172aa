/*
 * Static builders that turn plain arguments into usage-logging events for Verifit and AutoFit,
 * each taking the session id first. Launch events get a status string from the simulated flag, and
 * step events take a step name the caller has already mapped. Setup events store the setting
 * enum's name as text, and the print-report builder reuses DialogOpenedEvent. RemUsageLogging
 * calls these inside its guarded tracking helper, so an exception thrown here is logged there.
 */
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.UsageLogging;

namespace Galmeria.Phoenix.CommonUI.Support.UsageLogging
{
	internal static class RemUsageLogFactory
	{
		internal static VerifitLaunchedEvent CreateVerifitLaunchEvent(string sessionId, bool isSimulated)
		{
			return new VerifitLaunchedEvent(sessionId)
			{
				Status = LaunchStatus(isSimulated)
			};
		}

		internal static AutoFitLaunchedEvent CreateAutoFitLaunchEvent(string sessionId, bool isSimulated)
		{
			return new AutoFitLaunchedEvent(sessionId)
			{
				Status = LaunchStatus(isSimulated)
			};
		}

		internal static DialogOpenedEvent CreatePrintReportOpenEvent(string sessionId, string report, string sourceName)
		{
			return new DialogOpenedEvent(sessionId, report, sourceName);
		}

		internal static AutoFitStepChangedEvent CreateAutoFitStepChangedEvent(string sessionId, string stepName)
		{
			return new AutoFitStepChangedEvent(sessionId)
			{
				StepName = stepName
			};
		}

		internal static VerifitStepChangedEvent CreateVerifitStepChangedEvent(string sessionId, string stepName)
		{
			return new VerifitStepChangedEvent(sessionId)
			{
				StepName = stepName
			};
		}

		private static string LaunchStatus(bool isSimulated)
		{
			return isSimulated ? "Simulated" : "Connected";
		}

		public static VerifitSetupChangedEvent CreateVerifitSettingsChangeEvent(string sessionId, VerifitSetting setting, string value)
		{
			return new VerifitSetupChangedEvent(sessionId)
			{
				Setting = setting.ToString(),
				Value = value
			};
		}

		public static AutoFitSetupChangedEvent CreateAutoFitSettingsChangedEvent(string sessionId, AutoFitSetting setting, string value)
		{
			return new AutoFitSetupChangedEvent(sessionId)
			{
				Setting = setting.ToString(),
				Value = value
			};
		}

		internal static AutoFitToolRedirectEvent CreateAutoFitToolRedirectEvent(string sessionId, string toolName)
		{
			return new AutoFitToolRedirectEvent(sessionId)
			{
				ToolName = toolName
			};
		}
	}
}
