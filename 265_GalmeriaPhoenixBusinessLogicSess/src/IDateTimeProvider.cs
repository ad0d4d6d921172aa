namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    using System;
    using System.Runtime.CompilerServices;
    // using Galmeria.Phoenix.ApplicationService.LoggingServiceInterface;
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    // using Galmeria.Phoenix.BusinessLogic.EvtenoDataProviderInterface;
    using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
    // using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngineInterface;
    // using Galmeria.Phoenix.BusinessLogic.AutoFitEngineInterface;
    // using Galmeria.Phoenix.BusinessLogic.BusinessLogic.API;
    using Galmeria.Phoenix.BusinessLogic.ClientEngine;
    // using Galmeria.Phoenix.BusinessLogic.ClientEngineInterface;
    using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
    // using Galmeria.Phoenix.BusinessLogic.EventBrokerInterface;
    // using Galmeria.Phoenix.BusinessLogic.Instrument;
    // using Galmeria.Phoenix.BusinessLogic.PediatricFittingModeEngineInterface;
    using Galmeria.Phoenix.BusinessLogic.PersonalizationEngine;
    // using Galmeria.Phoenix.BusinessLogic.PersonalizationEngineInterface;
    // using Galmeria.Phoenix.BusinessLogic.Tinnitus.BusinessLogicTinnitus.Tinnitus.API;
    // using Galmeria.Phoenix.BusinessLogic.SessionStorageInterface;
    using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;
    // using Galmeria.Phoenix.BusinessLogic.TinnitusEngineInterface;
    // using Galmeria.Phoenix.ValueTypes;
    // using Galmeria.Phoenix.BusinessLogic.Audiogram;
    // using Galmeria.Phoenix.ModelValidation;
    using Galmeria.Phoenix.ApplicationService.UsageLoggingServiceInterface;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.BusinessLogic.Office;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    // using Galmeria.Phoenix.ApplicationService.LoggingService.Instrumentation;
    // using Galmeria.Phoenix.ApplicationService.LoggingService.TelemetryData;
    // using NF = Galmeria.Phoenix.BusinessLogic.NoahFormat.API;
    using System.Threading.Tasks.Dataflow;
    // using Galmeria.Phoenix.BusinessLogic.SessionManagerInterface;

    #region Interfaces

    /// <summary>
    /// Supplies the current time through an interface so session logic can be given a fixed clock
    /// instead of reading the system time directly.
    /// </summary>
    public interface IDateTimeProvider
    {
        /// <summary>
        /// No time zone or kind is fixed by this contract; callers comparing values must use the
        /// same provider.
        /// </summary>
        DateTime Now { get; }
    }

    #endregion Interfaces
}
