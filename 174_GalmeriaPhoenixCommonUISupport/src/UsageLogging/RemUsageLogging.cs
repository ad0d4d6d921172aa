/*
 * Implements both the Verifit and AutoFit usage-logging interfaces on one singleton. Each public
 * method builds its event inside a lambda and hands it to AddUsageLogPoint. That helper creates
 * and tracks the event and logs any exception instead of rethrowing, so a usage-logging failure
 * does not reach the caller. Step-change methods first translate a view name into a shared step
 * name through a per-tool table. The session id is read from fitting support only when the event
 * is built.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.UsageLogging;

namespace Galmeria.Phoenix.CommonUI.Support.UsageLogging
{
	[Export(new Type[] { typeof(IVerifitUsageLogging), typeof(IAutoFitUsageLogging) }, IsSingleton = true)]
	public class RemUsageLogging : IVerifitUsageLogging, IAutoFitUsageLogging, ILoggable
	{
		private readonly Lazy<IApplicationUsageLogging> usageLogging;

		private readonly Lazy<ILogging<RemUsageLogging>> logging;

		private readonly Lazy<IFittingSupport> fittingSupport;

		private const string SetupStepName = "Setup";
		private const string CalibrationStepName = "Calibration";
		private const string RECDStepName = "RECD";
		private const string UnaidedStepName = "Unaided";
		private const string AidedAutomaticStepName = "AidedAutomatic";
		private const string AidedManualStepName = "AidedManual";
		private const string FinishStepName = "Finish";

		// Maps AutoFit view names, including the EF variants and two names without the AutoFitStep
		// prefix, onto seven shared step names; several views collapse onto one step.
		private Dictionary<string, string> autoFitStepNameMapperConfiguration = new Dictionary<string, string>
		{
			{ "AutoFitStepSetupView", SetupStepName},
			{ "AutoFitStepSetupEFView", SetupStepName},
			{ "AutoFitStepCalibrationView", CalibrationStepName},
			{ "AutoFitStepCalibrationEFView", CalibrationStepName},
			{ "AutoFitStepUnaidedView", UnaidedStepName},
			{ "AutoFitStepUnaidedEFView", UnaidedStepName},
			{ "AutoFitStepRecdView", RECDStepName},
			{ "AutoFitStepRecdEFView", RECDStepName},
			{ "AutoFitStepAidedAutomaticView", AidedAutomaticStepName},
			{ "AutoFitStepAidedAutomaticEFView", AidedAutomaticStepName},
			{ "AidedAutomaticView", AidedAutomaticStepName},
			{ "AutoFitStepAidedManualView", AidedManualStepName},
			{ "AutoFitStepAidedManualEFView", AidedManualStepName},
			{ "AidedManualView", AidedManualStepName},
			{ "AutoFitStepFinishView", FinishStepName},
			{ "AutoFitStepFinishEFView", FinishStepName}
		};

		// The Verifit table covers only Setup, AidedAutomatic, AidedManual and Finish, with
		// "VerifitStep3View" also logged as Finish.
		private Dictionary<string, string> verifitStepNameMapperConfiguration = new Dictionary<string, string>
		{
			{ "VerifitSetupView", SetupStepName},
			{ "VerifitAutomaticView", AidedAutomaticStepName},
			{ "VerifitManualView", AidedManualStepName},
			{ "VerifitFinishView", FinishStepName},

			{ "VerifitSetupEFView", SetupStepName},
			{ "VerifitAutomaticEFView", AidedAutomaticStepName},
			{ "VerifitManualEFView", AidedManualStepName},
			{ "VerifitFinishEFView", FinishStepName},

			{ "VerifitStep3View", FinishStepName}
		};

		public ILogging Logging => logging?.Value;

		[ImportingConstructor]
		public RemUsageLogging(Lazy<IApplicationUsageLogging> usageLogging, Lazy<IFittingSupport> fittingSupport, [Instance(IsOptional = true)] Lazy<ILogging<RemUsageLogging>> logging = null)
		{
			this.usageLogging = usageLogging;
			this.logging = logging;
			this.fittingSupport = fittingSupport;
		}

		public void LogVerifitLaunch(bool isSimulated)
		{
			// The session id is read inside the lambda, so an error while reading it is caught and
			// logged like any other tracking failure.
			this.AddUsageLogPoint(() => RemUsageLogFactory.CreateVerifitLaunchEvent(this.fittingSupport.Value.SessionId, isSimulated));
		}

		public void LogVerifitPrintReport(string report, string sourceName)
		{
			this.AddUsageLogPoint(() => RemUsageLogFactory.CreatePrintReportOpenEvent(this.fittingSupport.Value.SessionId, report, sourceName));
		}

		public void LogVerifitSettingsChange(VerifitSetting setting, string value)
		{
			this.AddUsageLogPoint(()=> RemUsageLogFactory.CreateVerifitSettingsChangeEvent(fittingSupport.Value.SessionId, setting, value));
		}

		public void LogVerifitStepChanged(string stepViewName)
		{
			// GetStepName runs before and outside AddUsageLogPoint, so an unmapped view name
			// throws ArgumentException to the caller instead of being logged; for example
			// "VerifitStep3View" becomes "Finish".
			string stepName = GetStepName(stepViewName, verifitStepNameMapperConfiguration);
			this.AddUsageLogPoint(() => RemUsageLogFactory.CreateVerifitStepChangedEvent(this.fittingSupport.Value.SessionId, stepName));
		}

		public void LogAutoFitLaunch(bool isSimulated)
		{
			this.AddUsageLogPoint(() => RemUsageLogFactory.CreateAutoFitLaunchEvent(this.fittingSupport.Value.SessionId, isSimulated));
		}

		public void LogAutoFitStepChanged(string stepViewName)
		{
			string stepName = GetStepName(stepViewName, autoFitStepNameMapperConfiguration);
			this.AddUsageLogPoint(() => RemUsageLogFactory.CreateAutoFitStepChangedEvent(this.fittingSupport.Value.SessionId, stepName));
		}

		public void LogAutoFitSettingsChanged(AutoFitSetting setting, string value)
		{
			this.AddUsageLogPoint(()=> RemUsageLogFactory.CreateAutoFitSettingsChangedEvent(fittingSupport.Value.SessionId, setting, value));
		}

		public void LogAutoFitToolRedirect(string toolName)
		{
			AddUsageLogPoint(() => RemUsageLogFactory.CreateAutoFitToolRedirectEvent(fittingSupport.Value.SessionId, toolName));
		}

		public void LogAutoFitProbeTubePlacement(ProbeTubePlacementResult placementResult, StrictSide side)
		{
			// Unlike the other events here, this one is built without the session id.
			AddUsageLogPoint(() => new AutoFitProbeTubePlacementEvent(placementResult, side));
		}

		// T only names the event type in the error message. The event is created inside the try,
		// so exceptions from the factory lambda, from reading fitting support or from TrackEvent
		// are all caught and logged.
		private void AddUsageLogPoint<T>(Func<T> logFactory) where T : UsageLoggingEventBase
		{
			try
			{
				this.usageLogging.Value.TrackEvent(logFactory.Invoke());
			}
			catch (Exception ex)
			{
				this.Log().Error("Exception thrown while trying to add usage logging point " + typeof(T).Name, ex);
			}
		}

		// A view name missing from the table throws ArgumentException; a null name makes
		// ContainsKey throw ArgumentNullException before that check.
		private string GetStepName(string stepViewName, Dictionary<string, string> config)
		{
			if (!config.ContainsKey(stepViewName))
			{
				throw new System.ArgumentException("Provided view name of the step is not configured.");
			}

			return config[stepViewName];
		}
	}
}
