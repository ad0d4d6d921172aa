using Syrora.OneApp.Lib.InternalFramework;
using System;
using System.Collections.Generic;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument
{
    /// <summary>
    /// Explicit values keep stored or compared numbers stable; Unknown is last, not zero, so a
    /// default value reads as New.
    /// </summary>
    public enum FittingState
    {
        New = 0,                 ///No fitting yet (as a string: "New")
        Incomplete = 1,          ///Fitting is incomplete (as a string: "Incomplete")
        Completed = 2,           ///Fitting complete (as a string: "Completed")
        Unknown = 3,
        NotFitted = 4,
        Verified = 5,
        Locked = 6
    }

    public interface IHearingInstrument
    {
        string Name { get; }

        string Port { get; }

        Side Side { get; }

        IIdentificationData IdentificationData { get; }

        IFirmwareData FirmwareData { get; }

        Version Version { get; }

        string Model { get; }

        string MarketingStyle { get; }

        FittingState FittingState { get; }

        /// <summary>
        /// Nullable, so an instrument may have no correlation id.
        /// </summary>
        Guid? CorrelationId { get; }

        /// <summary>
        /// Values are untyped objects, so readers must cast each entry themselves.
        /// </summary>
        IReadOnlyDictionary<string, object> RawHiData { get; }

        /// <summary>
        /// Null means the check gave no answer, unlike a plain false.
        /// </summary>
        bool? RecoverableSettingsFound { get; }
    }
}
