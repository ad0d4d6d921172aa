/*
 * Finds the audio bandwidth of one side's instrument: GetBandwidth takes that side's instrument
 * key from the session, turns it into a device configuration, asks the variability model for its
 * "FVM.BandWidth" variant and maps that variant name onto Bandwidth.
 */
using System;
using Syrora.MpConfig;
// using Galmeria.Phoenix.BusinessLogic.SessionFeatures.InstrumentSelection;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Interfaces;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Transformers
{
	[Export(typeof(IInstrumentInformationProvider), IsSingleton = true)]
	internal class InstrumentInformationProvider : IInstrumentInformationProvider
	{
		/// <summary>
		/// Lazy, so the variability model is created on the first GetBandwidth call rather than at
		/// construction.
		/// </summary>
		private readonly Lazy<IQueryVariabilityModel> queryVariabilityModel;

		[ImportingConstructor]
		public InstrumentInformationProvider(Lazy<IQueryVariabilityModel> queryVariabilityModel)
		{
			this.queryVariabilityModel = queryVariabilityModel;
		}

		public Bandwidth GetBandwidth(SessionData sessionData, StrictSide side)
		{
			HipcConfiguration instrumentKey = GetInstrumentKey(sessionData, side);
			string variabilityModelValue = queryVariabilityModel.Value.GetVariant(instrumentKey.ToHearingDeviceConfiguration(), "FVM.BandWidth");
			return ConvertToBandwidth(variabilityModelValue);
		}

		private HipcConfiguration GetInstrumentKey(SessionData sessionData, StrictSide side)
		{
			// Yields null when the session has no instrument selection or no entry for that side.
			return sessionData.InstrumentSelection?.Value(side)?.InstrumentKey;
		}

		internal Bandwidth ConvertToBandwidth(string variabilityModelValue)
		{
			switch (variabilityModelValue)
			{
				case "FVM.BandWidth.BandWidth8kHz":
					return Bandwidth.BandWidth8KHz;

				case "FVM.BandWidth.BandWidth10kHz":
					return Bandwidth.BandWidth10KHz;

				// Any other variant, including null, throws, so each new bandwidth variant needs
				// its own case above.
				default:
					throw new ArgumentException($"Variability model value \'{variabilityModelValue}\' is not supported", nameof(variabilityModelValue));
			}
		}
	}
}
