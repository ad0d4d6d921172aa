/*
 * Builds the printable instrument summary from an InstrumentSelectionData. GetInstrumentData
 * copies serial numbers and the Normal program's rationale and template, reads attributes from the
 * instrument key, and asks the variability model for the noise-suppression variant. GetAcoustics
 * picks out the acoustic coupling properties that are set. Both model queries are injected lazily,
 * so each is resolved only when its Value is first read.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine {
	/// <exclude/>
	[Export(
		typeof(IInstrumentPrintDataProvider),
		IsSingleton = true)]
	internal class InstrumentPrintDataProvider : IInstrumentPrintDataProvider {
		private readonly Lazy<IQueryHipcModel> queryHipcModel;
		private readonly Lazy<IQueryVariabilityModel> queryVariabilityModel;

		[ImportingConstructor]
		public InstrumentPrintDataProvider(
			Lazy<IQueryHipcModel> queryHipcModel,
			Lazy<IQueryVariabilityModel> queryVariabilityModel) {
			this.queryHipcModel = queryHipcModel;
			this.queryVariabilityModel = queryVariabilityModel;
		}

		/// <inheritdoc />
		public InstrumentPrintData GetInstrumentData(InstrumentSelectionData instrumentSelectionData) {
			// Null when the selection has no instrument key. It is still passed to GetVariant
			// below, and the key-derived fields then fall back to null, or to false for IsCustom.
			var hearingDeviceConfiguration = instrumentSelectionData.InstrumentKey?.ToHearingDeviceConfiguration();
			// Without smart speaker module data, IsSmartSpeakerModuleSupported is false, the
			// receiver serial number is null and the wire length is Undefined. Both program fields
			// index the Normal program entry.
			var result = new InstrumentPrintData
			{
				SerialNumber = instrumentSelectionData.SerialNumber,
				IsSmartSpeakerModuleSupported = instrumentSelectionData.SmartSpeakerModuleData != null,
				ReceiverSerialNumber = instrumentSelectionData.SmartSpeakerModuleData?.SerialNumber ?? null,
				FittingSoftwareRationale = instrumentSelectionData.Programs[ProgramId.Normal].RationaleName,
				ProgramTemplateName = instrumentSelectionData.Programs[ProgramId.Normal].ProgramTemplate,
				BatterySize = instrumentSelectionData.InstrumentKey?.BatterySize(),
				WireLength = instrumentSelectionData.SmartSpeakerModuleData?.WireLength ?? WireLength.Undefined,
				Style = instrumentSelectionData.InstrumentKey?.Style(),
				FittingLevel = instrumentSelectionData.InstrumentKey?.FittingLevel(),
				FamilyName = instrumentSelectionData.InstrumentKey?.ProductModel(),
				IsCustom = instrumentSelectionData.InstrumentKey?.IsCustom()??false,
				SupportedNoiseSuppression = instrumentSelectionData.GetGeneration().GetSupportedNoiseSuppressionVariantFromModelData(queryVariabilityModel.Value.GetVariant(
					hearingDeviceConfiguration,"FVM.NoiseSuppressionControl")),
				IsDemoFlexInstrument = instrumentSelectionData.IsDemoFlexInstrument,
			};
			return result;
		}

		/// <inheritdoc />
		public StringProperty[] GetAcoustics(InstrumentSelectionData instrumentSelectionData) {
			var instrument = instrumentSelectionData.InstrumentKey;
			// Returns an empty array, not null, when there is no instrument key or the key carries
			// no properties.
			if (instrument?.Properties == null) {
				return Array.Empty<StringProperty>();
			}

			// Checks the four acoustic names in this fixed order and takes the first property with
			// each exact name. A name is dropped when it has no property, a null value or a value
			// ending in ".None". For example, a Vent property valued "HIPC.Vent.None" is left out,
			// so the result holds zero to four entries.
			return (from acoustic in new[] {"HIPC.Earpiece", "HIPC.Hook", "HIPC.Vent", "HIPC.Tubing"}
					select new {acoustic, option = (StringProperty?) Array.Find(instrument.Properties, p => p.Name == acoustic)})
				.Where(a => a.option?.Value != null && !a.option.Value.EndsWith(".None", StringComparison.Ordinal)).Select(a => a.option)
				.ToArray();
		}
	}
}
