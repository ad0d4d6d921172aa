/*
 * Finds sides whose smart speaker module was swapped. Instruments whose variability model reports
 * a supported module type are rescanned in calibration-update mode. A side is recorded when its
 * rescanned instrument keeps the same serial but reports a different module serial number.
 * Recorded sides build up in this singleton across calls until ClearAbortedSides empties them.
 */
using Syrora.MpConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.Helpers.SmartSpeakerModuleReanalyzer
{
	[Export(typeof(ISmartSpeakerModuleDetection), IsSingleton = true)]
	internal class SmartSpeakerModuleDetection : ISmartSpeakerModuleDetection
	{
		private readonly IDetectEngine detectEngine;
		private readonly IQueryVariabilityModel variabilityModel;

		/// <summary>
		/// Shared by every caller of the singleton. Each update can add to it, and only
		/// ClearAbortedSides removes entries.
		/// </summary>
		private HashSet<StrictSide> abortedSides;

		[ImportingConstructor]
		public SmartSpeakerModuleDetection(IDetectEngine detectEngine, IQueryVariabilityModel variabilityModel)
		{
			this.detectEngine = detectEngine;
			this.variabilityModel = variabilityModel;
			abortedSides = new HashSet<StrictSide>();
		}
		public async Task<StrictSide[]> UpdateAndGetAbortedSides(IMediumConnectionSessionTransaction mcTx)
		{
			// Sides without module support become null, so they take no part in the rescan or the
			// comparison.
			Sideable<PhoenixCompleteInstrument> instrumentsWithSsmSupported = GetInstrumentsWithSsmSupported(Utils.GetDetectedInstruments(mcTx.Session));

			if (instrumentsWithSsmSupported.Any())
			{
				IEnumerable<string?> serials = instrumentsWithSsmSupported.Select(x => x?.Serial).AsEnumerable();

				// The rescan returns current module data to compare against the stored
				// instruments.
				DetectionFlowResult detectionCompletedResults = await detectEngine.DetectInstrumentsAsync(mcTx.Session.MediumConnectionId, serials, InstrumentScanMode.UpdateCalibration).ConfigureAwait(false);

				AddSidesThatHaveChangedReceiver(instrumentsWithSsmSupported, detectionCompletedResults, abortedSides);
			}

			// Returned even when nothing qualifies, so sides found by earlier calls are still
			// reported.
			return abortedSides.ToArray();
		}

		public void ClearAbortedSides()
		{
			abortedSides.Clear();
		}

		private void AddSidesThatHaveChangedReceiver(
			Sideable<PhoenixCompleteInstrument> detectedInstruments, DetectionFlowResult newDetectInfo, HashSet<StrictSide> sidesToDisconnect)
		{
			foreach (StrictSide side in new[] { StrictSide.Left, StrictSide.Right })
			{
				// A side counts only if a rescanned instrument matches its serial, the stored
				// module serial is non-empty, and the new one differs. For example, stored A and
				// rescanned B gives true, while an empty stored serial or a null
				// DetectedInstruments gives false.
				bool didSidesChange = (newDetectInfo.DetectedInstruments?.Any(newInstrument => newInstrument.Serial ==
				detectedInstruments.Value(side)?.Serial &&
				!String.IsNullOrEmpty(detectedInstruments.Value(side)?.SmartSpeakerModuleData?.SerialNumber) &&
				newInstrument.SmartSpeakerModuleData?.SerialNumber != detectedInstruments.Value(side).SmartSpeakerModuleData.SerialNumber)) ?? false;

				if (didSidesChange)
				{
					sidesToDisconnect.Add(side);
				}
			}
		}

		private Sideable<PhoenixCompleteInstrument> GetInstrumentsWithSsmSupported(Sideable<PhoenixCompleteInstrument> instruments)
		{
			bool HasSsmSupported(PhoenixCompleteInstrument? instrument)
			{
				if (instrument?.HipcConfiguration != null)
				{
					HearingDeviceConfiguration? hearingDeviceConfiguration = instrument.HipcConfiguration?.ToHearingDeviceConfiguration();
					if (hearingDeviceConfiguration != null)
					{
						string supportedSsmType = variabilityModel.GetVariant(hearingDeviceConfiguration, "FVM.SupportedSsmType");
						// An empty variant and the None variant both mean the module is not
						// supported.
						return !String.IsNullOrEmpty(supportedSsmType) && supportedSsmType != "FVM.SupportedSsmType.None";
					}
				}

				return false;
			}

			return new Sideable<PhoenixCompleteInstrument>
			{
				Left = HasSsmSupported(instruments.Left) ? instruments.Left : null,
				Right = HasSsmSupported(instruments.Right) ? instruments.Right : null,
			};
		}
	}
}
