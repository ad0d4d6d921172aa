using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService;
// using Syrora.AudiologyService.Contracts;
using Galmeria.Phoenix.BusinessLogic.CROSEngine;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;
// ReSharper disable UnusedMember.Global

namespace Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.Cros
{
	/// <summary>
	/// One shared instance; dependencies are lazy and resolved only on first use.
	/// </summary>
	[Export("Implementation", new[] { typeof(ICROSManager) }, IsSingleton = true)]
	public class CROSManager : ICROSManager
	{
		private readonly Lazy<ICROSEngine> crosEngine;
		private readonly Lazy<ISessionStorage> sessionStorage;
		private readonly Lazy<ITrimmerEngine> trimmerEngine;
		private readonly Lazy<IPrescriptionEngine> prescriptionEngine;
		private readonly IFittingEngineEventBroker callback;

		[ImportingConstructor]
		public CROSManager(Lazy<ISessionStorage> sessionStorage, Lazy<ICROSEngine> crosEngine,
			Lazy<ITrimmerEngine> trimmerEngine, Lazy<IPrescriptionEngine> prescriptionEngine,
			IFittingEngineEventBroker callback)
		{
			this.sessionStorage = sessionStorage;
			this.crosEngine = crosEngine;
			this.trimmerEngine = trimmerEngine;
			this.prescriptionEngine = prescriptionEngine;
			this.callback = callback;
		}

		/// <summary>
		/// Determines if the given family (HearingInstrumentFamily) supports CROS functionality. 
		/// Some families support CROS from a later software version, indicated by the releasePackageVersion.
		/// </summary>
		public bool FamilySupportsCROS(string family, Version releasePackageVersion)
		{
			return crosEngine.Value.FamilySupportsCROS(family, releasePackageVersion);
		}

		/// <summary>
		/// Determines if the given instrument (family and software version) supports CROS functionality. 
		/// </summary>
		public bool InstrumentSupportsCROS(HipcConfiguration instrument)
		{
			return crosEngine.Value.InstrumentSupportsCROS(instrument);
		}

		/// <summary>
		/// Determines if CROS reception is enabled or disabled for one or both sides.
		/// True is returned if any side has CROS reception.
		/// </summary>
		public bool GetCROSReception(string fittingSessionId)
		{
			var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
			// Both sides are always queried; the overload reports true when either ear has
			// reception.
			var leftReception = crosEngine.Value.GetCROSReception(session, StrictSide.Left);
			var rightReception = crosEngine.Value.GetCROSReception(session, StrictSide.Right);
			return leftReception || rightReception;
		}

		/// <summary>
		/// Determines if CROS reception is enabled or disabled for one instrument side.
		/// </summary>
		public bool GetCROSReception(string fittingSessionId, StrictSide side)
		{
			var session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
			return crosEngine.Value.GetCROSReception(session, side);
		}

		/// <summary>
		/// Sets CROS reception to enabled or disabled for one instrument side.
		/// </summary>
		public void SetCROSReception(string fittingSessionId, StrictSide side, bool enable)
		{
			using (var sessionTransaction = sessionStorage.Value.GetSessionForWrite(fittingSessionId))
			{
				var modifiedTrimmers = new List<string>();
				modifiedTrimmers.AddRange(crosEngine.Value.SetCROSReception(sessionTransaction.Session, side, enable, false));
				// Bimodal disabling, commit and change events happen only when the engine reported
				// modified trimmers; otherwise the transaction is disposed without commit.
				if (modifiedTrimmers.Any())
				{
					Sideable<ResponseCurveScope[]> changedCurves = null;

					// When CROS is turned on, bimodal fitting mode must be disabled
					if (enable && sessionTransaction.Session.FittingControlState.FittingMode == FittingMode.BiModal)
					{
						var result = DisableBiModalFitting(sessionTransaction.Session);
						// Trimmers from bimodal disabling are appended, so the TrimmerChanged
						// event covers both the CROS and the BiModal changes.
						modifiedTrimmers.AddRange(result.ModifiedTrimmers.Select(t => t.ToString()));
						changedCurves = result.ModifiedCurves;
					}

					// Marking the session unsaved and committing happen before any notification,
					// so clients that react to the events read the updated session.
					sessionTransaction.Session.IsSaved = false;
					sessionTransaction.Commit();

					callback.TrimmerChanged(fittingSessionId, modifiedTrimmers.ToArray());

					// Send response curve update to FittingEngineClients, if any response curves were changed
					UpdateCurves(fittingSessionId, changedCurves);
				}
				
				// Raised even when no trimmer changed, so clients are told about every reception
				// request.
				callback.CrosReceptionChanged(fittingSessionId);
			}
		}

		private TrimmerActionResult DisableBiModalFitting(SessionData session)
		{
			// Disable BiModal trimmers first
			var trimmerParameter = new TrimmerParameter(session)
			{
				HISystemConfiguration = prescriptionEngine.Value.PrescribeProdRegs(session.ClientData?.ClinicalPatient.ToClinicalPatientData(), session.InstrumentSelection, session.HcpPreferences, AdaptationStep.TrimmerDisablingForChange, null),
			};
			// Locator wildcards select every BiModal trimmer on both sides and in all program
			// slots.
			var trimmerLocators = trimmerEngine.Value.QueryTrimmerLocator(trimmerParameter, new[] { "SystemPart=HearingInstrument\\Side=*\\ProgramSlot=*\\Unit=BiModal\\Name=*" });
			var trimmers = trimmerEngine.Value.GetTrimmers(trimmerParameter, trimmerLocators);
			// The prescribed configuration is used only to read the disabled BiModal values; the
			// session's own configuration is restored before executing, so those values are
			// applied to the current fitting.
			trimmerParameter.HISystemConfiguration = session.HISystemConfiguration;

			// Set the prod reg values
			var trimmerActions = trimmers.Where(t => t != null).Select(trimmer =>
				new TrimmerAction
				{
					Locator = trimmer!.Locator,
					Value = trimmer.Value
				}).ToArray();
			return trimmerEngine.Value.Execute(trimmerParameter, trimmerActions);
		}

		/// <summary>
		/// Sends updated response curves to FittingEngineClient devices.
		/// </summary>
		private void UpdateCurves(string fittingSessionId, Sideable<ResponseCurveScope[]>? changedCurves)
		{
			// Null means bimodal fitting was not disabled; an empty result sends no
			// ResponseChanged event either.
			if (changedCurves != null && changedCurves.AsEnumerable().Any())
			{
				var changedResponseCurves = new Sideable<ChangedResponseCurve[]>();
				// Each curve is converted to a single-program entry per side, so a curve that
				// changes in two programs yields two entries.
				foreach (var side in changedCurves.StrictSides())
				{
					changedResponseCurves.Assign(side, changedCurves.Value(side).Select(c => new ChangedResponseCurve
					{
						CurveType = c.CurveType,
						Programs = new[] { c.Program }
					}).ToArray());
				}

				callback.ResponseChanged(fittingSessionId, changedResponseCurves);
			}
		}
	}
}
