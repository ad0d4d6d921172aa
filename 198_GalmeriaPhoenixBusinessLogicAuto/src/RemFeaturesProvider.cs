/*
 * Reads the list of REM trimmers from the AutoFitEngine component configuration and turns each
 * into a locator query for the requested side and the session's active program. It then asks the
 * trimmer engine for their current values. GetRemFeatures pairs each configured trimmer name with
 * the value found, dropping beamformer trimmers that only allow FrontMic. IsRemFeatureAvailable
 * applies the same filter to one name and value. The engine and configuration are lazy imports,
 * resolved on first use rather than at construction.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine {
	[Export(typeof(IRemFeaturesProvider),IsSingleton = true)]
	public class RemFeaturesProvider:ILoggable, IRemFeaturesProvider {
		private readonly Lazy<ITrimmerEngine> trimmerEngine;

		/// <exclude/>
		public ILogging Logging { get; private set; }
		
		private ITrimmerEngine TrimmerEngine => trimmerEngine.Value;
		
		private readonly Lazy<IQueryComponentConfiguration> componentConfiguration;
		
		private IQueryComponentConfiguration ComponentConfiguration => componentConfiguration.Value;

		[ImportingConstructor]
		public RemFeaturesProvider(Lazy<ITrimmerEngine> trimmerEngine, Lazy<IQueryComponentConfiguration> componentConfiguration, [Instance(IsOptional = true)] ILogging<RemFeaturesProvider>? logging = null) {
			this.trimmerEngine = trimmerEngine;
			this.componentConfiguration = componentConfiguration;
			Logging = logging;
		}

		/// <inheritdoc />
		public AutoFitRemFeature[]? GetRemFeatures(SessionData session, StrictSide side) {
			// Null is returned, not an empty array, when the configuration is missing or empty, or
			// when the session has no instrument on this side. Only the first case is logged as an
			// error.
			var remTrimmers = GetRemTrimmers();
			if (remTrimmers.IsNullOrEmpty()) {
				this.Log().Error($"Failed to read remTrimmers configuration for {nameof(AutoFitPrintData)}");
				return null;
			}

			if (!session.InstrumentSelection.HasSide(side)) {
				return null;
			}
			
			// The engine takes the program's own slot: the active program's slot name is replaced, as the trimmer manager does.
			string[] trimmerQueries = GetTrimmerQueries(remTrimmers!, side)
				.Select(query => ProgramHelper.ReplaceActiveProgram(query, ProgramHelper.GetActiveProgramId(session))).ToArray();
	
            // The locators are resolved first and the trimmers fetched for them afterwards, both
            // with the same session-based parameters.
            var parameters = new TrimmerParameter(session);
			var trimmerLocators = TrimmerEngine.QueryTrimmerLocator(parameters, trimmerQueries);
			var trimmers = TrimmerEngine.GetTrimmers(parameters, trimmerLocators);

			var featureList = new List<AutoFitRemFeature>();
			// Output follows the configuration order. A trimmer with no match, a rejected
			// beamformer or an empty value is logged and skipped, so the array can be shorter than
			// the configuration.
			foreach (var remTrimmer in remTrimmers!) {
				// RemBeamFormerPattern rem feature has no values of FrontMic => filtering out
				
				var value = trimmers
						.FirstOrDefault(trimmer => trimmer.Locator.Name == remTrimmer.TrimmerName && RemFeatureFiltering.IsRemFeatureTrimmerAvailable(trimmer))
					?.Value;
				if (!string.IsNullOrEmpty(value)) {
					featureList.Add(new AutoFitRemFeature {
						Name = remTrimmer.TrimmerName,
						Value = value
					});
					continue;
				}
				
				this.Log().Error($"Can't add {remTrimmer.TrimmerName} rem feature to {nameof(AutoFitPrintData)}. Value is missed");
			}

			return featureList.ToArray();
		}

		/// <inheritdoc />
		public bool IsRemFeatureAvailable(string name, string value) {
			return RemFeatureFiltering.IsRemFeatureItemAvailable(name, value);
		}

		/// <summary>
		/// Looks up the document under component AutoFitEngine, key RemTrimmers, and deserializes
		/// its XML text into RemTrimmer entries. A missing document gives null.
		/// </summary>
		private RemTrimmer[]? GetRemTrimmers()
        {
            var xTrimmers = ComponentConfiguration.GetConfigurationDocument("AutoFitEngine", "RemTrimmers");
            if (xTrimmers == null)
            {
                return null;
            }

            var remTrimmers = Deserialize<RemTrimmer[]>(xTrimmers.ToString());
            return remTrimmers;
		}

		/// <summary>
		/// Every query targets the ActiveProgram slot, which GetRemFeatures then rewrites to the
		/// session's active program. Only the HearingInstrument scope gets a Side segment, giving
		/// SystemPart=HearingInstrument\Side={side}\ProgramSlot=…\Unit={unit}\Name={name}. Other
		/// scopes omit the Side part.
		/// </summary>
		private static string[] GetTrimmerQueries(RemTrimmer[] remTrimmers, StrictSide side) {
			const ProgramSlot slot = ProgramSlot.ActiveProgram;
			var trimmerQueries = new List<string>();

			foreach (var trimmer in remTrimmers)
			{
				if (trimmer.SystemPartScope == "HearingInstrument")
				{
					trimmerQueries.Add($"SystemPart={trimmer.SystemPartScope}\\Side={side}\\ProgramSlot={slot.ToLocatorName()}\\Unit={trimmer.TrimmerUnit}\\Name={trimmer.TrimmerName}");
				}
				else
				{
					trimmerQueries.Add($"SystemPart={trimmer.SystemPartScope}\\ProgramSlot={slot.ToLocatorName()}\\Unit={trimmer.TrimmerUnit}\\Name={trimmer.TrimmerName}");
				}
			}

			return trimmerQueries.ToArray();
		}

		/// <summary>
		/// Blank input yields default, which is null for the array type used here. Malformed XML
		/// makes XmlSerializer throw InvalidOperationException rather than return null.
		/// </summary>
		private static T? Deserialize<T>(string serializedObject)
		{
			if (string.IsNullOrWhiteSpace(serializedObject))
				return default;

			T? result;
			using (var sr = new System.IO.StringReader(serializedObject))
			{
				var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
				result = (T?)serializer.Deserialize(sr);
			}

			return result;
		}
	}
}
