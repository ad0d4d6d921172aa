using System;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Connectivity.Models;

[GodzillaDataDictionary(DataSensitivity = Sensitivity.NonPersonal, Purpose = "App performance monitoring", ValidFrom = "23H1")]
internal sealed class HiConnectedEvent : AnonymousHiEvent
{
    /// <summary>Initializes a new instance of the <see cref="HiConnectedEvent"/> class.</summary>
    /// <param name="consentDefinition">The supplied <paramref name="consentDefinition"/> is mandatory according to the data dictionary.</param>
    /// <param name="hearingInstrument">The supplied <paramref name="hearingInstrument"/> is mapped to the respective properties of the class.</param>
    /// <param name="reconnectionDuration">The supplied <paramref name="reconnectionDuration"/> is mapped to the respective properties of the class.</param>
    public HiConnectedEvent(IAnonymousConsentDefinition consentDefinition, IHearingInstrument hearingInstrument, TimeSpan? reconnectionDuration)
       : base(hearingInstrument.Side.MapToGodzilla(), global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.HiConnected, consentDefinition)
    {
        // Rounds to three decimals of seconds; for example, 5023.4 ms gives 5.023. A null duration
        // stays null, so the device record then carries no reconnection time.
        double? duration = reconnectionDuration.HasValue ? Math.Round(reconnectionDuration.Value.TotalSeconds, 3) : null;
        // Both IdentificationData and FirmwareData are dereferenced, so they must be non-null. The
        // initializer adds side, a binaural flag taken from HasCompanion, and brand, model, style
        // and battery fields.
        Device = new HearingAidDevice(hearingInstrument.FittingState, hearingInstrument.IdentificationData.BrandedProductModelVersion, hearingInstrument.IdentificationData.GenericModel, hearingInstrument.IdentificationData.GenericModelVersion, hearingInstrument.IdentificationData.HardwarePlatformConfigurationVersion, hearingInstrument.IdentificationData.FittingApplicationId, hearingInstrument.IdentificationData.FittingApplicationVersion, hearingInstrument.IdentificationData.Telecoil, hearingInstrument.FirmwareData.HdGenerationVersion, hearingInstrument.FirmwareData.PrimaryAppVersion, hearingInstrument.FirmwareData.MaintenanceAppVersion, hearingInstrument.FirmwareData.UpdateStatus, duration)
        {
            Side = hearingInstrument.Side.MapToGodzilla(),
            IsBinaural = hearingInstrument.HasCompanion(),
            Brand = hearingInstrument.IdentificationData.InternalInstrumentBrand,
            Model = hearingInstrument.IdentificationData.InternalInstrumentModel,
            HardwarePlatformConfiguration = hearingInstrument.IdentificationData.HardwarePlatformConfiguration,
            Style = hearingInstrument.IdentificationData.Style,
            AudiologicalStyle = hearingInstrument.IdentificationData.AudiologicalStyle,
            BatterySize = hearingInstrument.IdentificationData.BatterySize,
            BatteryType = hearingInstrument.IdentificationData.BatteryType
        };
    }

    /// <summary>Gets EventVersion.</summary>
    public override Version EventVersion => new Version(2, 0, 0, 0);
}
