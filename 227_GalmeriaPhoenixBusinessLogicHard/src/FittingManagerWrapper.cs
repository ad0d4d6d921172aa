// using Syrora.MpHal.FittingManagerInterface;
using Newtonsoft.Json;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.Fitting;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HalDataTypes;
using global::Phoenix.Serialize;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Forwards each fitting call to the injected hardware-access service through base-class
    /// helpers, keyed by PortContext(sessionId, port). Writes, flushes and clears go through
    /// RunActionAsyncWait, and reads go through RunFunctionAsync.
    /// TransformDeviceDataToRuntimeEffects is the only method that calls the service directly.
    /// Every method first logs its call with LogCall, and SensorName switches on the extra
    /// device-data logging. The class is also exported as ISupportsNewConnectFlow.
    /// </summary>
    [Export("ServiceWrapper", new[] { typeof(IFittingManager) }, IsSingleton = true)]
    [Export(new[] { typeof(ISupportsNewConnectFlow) }, IsSingleton = true)]
    internal class FittingManagerWrapper : NewConnectServiceWrapperBase<IFittingManager>, IFittingManager
    {
        // Names the log sensor that switches on the verbose device-data and flush logging below.
        // When the sensor is off, those messages and the XML serialization are skipped.
        internal const string SensorName = "FittingManagerWrapper";

        // The optional logging goes to the base constructor and may be null.
        [ImportingConstructor]
        public FittingManagerWrapper(
            IActionQueue actionQueue,
            [Instance("HalAccessFacade")] IFittingManager service,
            [Instance(IsOptional = true)]
            ILogging<FittingManagerWrapper> logging = null) : base(actionQueue, service, logging)
        { }

        public Task SetHiidDataAsync(string sessionId, string port, HiidData hiidData)
        {
            string methodName = this.LogCall(nameof(SetHiidDataAsync), sessionId, port);

            return this.RunActionAsyncWait(
                () => { return Service.SetHiidDataAsync(sessionId, port, hiidData); },
                PortContext(sessionId, port),
                methodName);
        }

        public Task SetDeviceDataAsync(string sessionId, string port, DeviceData data, SetDeviceDataPersistanceOption persistanceOption = SetDeviceDataPersistanceOption.None)
        {
            string methodName = this.LogCall(nameof(SetDeviceDataAsync), sessionId, port);

            // The whole DeviceData is serialized only when the sensor is on, because this runs on
            // the caller's thread before the write is handed to the helper and would otherwise add
            // that cost to every call.
            if (this.Log().IsSensorEnabled(SensorName))
            {
                // Serialized at call time, so the logged XML shows the data as it was passed in,
                // even if the object changes before the service write runs.
                string deviceData = Serialization.ToXmlString(data, new SerializationOptions() { Beautify = true });
                // The start and end markers bracket a dump that may span many lines, so it can be
                // picked out of the log.
                this.Log().Info("SetDeviceDataAsync data start");
                this.Log().Info(deviceData);
                this.Log().Info("SetDeviceDataAsync data end");
            }

            return this.RunActionAsyncWait(
                () => { return Service.SetDeviceDataAsync(sessionId, port, data, persistanceOption); },
                PortContext(sessionId, port),
                methodName);
        }

        public Task<DeviceData> GetDeviceDataAsync(string sessionId, string port, IReadOnlyDictionary<string, object> hipcConfiguration, string[] scopes = null, DeviceDataRetrievalOption retrievalOption = DeviceDataRetrievalOption.None)
        {
            string methodName = this.LogCall(nameof(GetDeviceDataAsync), sessionId, port);

            // scopes and retrievalOption are passed through unchanged, so a defaulted null scopes
            // reaches the service as null.
            return this.RunFunctionAsync(
            () => { return Service.GetDeviceDataAsync(sessionId, port, hipcConfiguration, scopes, retrievalOption); },
            PortContext(sessionId, port),
            methodName);
        }

        // This read and the two that follow use the same pattern: log the call, then hand the
        // service read to RunFunctionAsync under the port context and return its task.
        public Task<LoggedUsageData> GetLoggedUsageDataAsync(string sessionId, string port)
        {
            string methodName = this.LogCall(nameof(GetLoggedUsageDataAsync), sessionId, port);

            return this.RunFunctionAsync(
            () => { return Service.GetLoggedUsageDataAsync(sessionId, port); },
            PortContext(sessionId, port),
            methodName);
        }

        public Task<LoggedVCData> GetAllLoggedVCDataAsync(string sessionId, string port)
        {
            string methodName = this.LogCall(nameof(GetAllLoggedVCDataAsync), sessionId, port);

            return this.RunFunctionAsync(
            () => { return Service.GetAllLoggedVCDataAsync(sessionId, port); },
            PortContext(sessionId, port),
            methodName);
        }

        public Task<AdaptationProgressData> GetAutoAdaptationCounterAsync(string sessionId, string port)
        {
            string methodName = this.LogCall(nameof(GetAutoAdaptationCounterAsync), sessionId, port);

            return this.RunFunctionAsync(
            () => { return Service.GetAutoAdaptationCounterAsync(sessionId, port); },
            PortContext(sessionId, port),
            methodName);
        }

        public Task FlushDeviceDataAsync(string sessionId, string port, FlushDeviceDataPersistanceOption persistenceOption)
        {
            string methodName = this.LogCall(nameof(FlushDeviceDataAsync), sessionId, port);

            return this.RunActionAsyncWait(
            () => 
            {
                // The check sits inside the lambda, so the message is written when the helper runs
                // the flush, not when the flush is requested.
                if (this.Log().IsSensorEnabled(SensorName))
                {
                    this.Log().Info("FlushDeviceDataAsync called");
                }

                return Service.FlushDeviceDataAsync(sessionId, port, persistenceOption); 
            },
            PortContext(sessionId, port),
            methodName);
        }

        public string TransformDeviceDataToRuntimeEffects(DeviceData data)
        {
            // Reading data.FittingId for the log means a null data fails here, before the service
            // is reached. methodName is not passed on because no helper or port context is used,
            // so the transform runs synchronously on the caller's thread.
            string methodName = this.LogCall(nameof(TransformDeviceDataToRuntimeEffects), data.FittingId.ToString());

            return Service.TransformDeviceDataToRuntimeEffects(data);
        }

        public Task<string> GetProgramAsync(string sessionId, string port)
        {
            string methodName = this.LogCall(nameof(GetProgramAsync), sessionId, port);

            return this.RunFunctionAsync(
            () => { return Service.GetProgramAsync(sessionId, port); },
            PortContext(sessionId, port),
            methodName);
        }

        // Writes the program through RunActionAsyncWait, while GetProgramAsync above reads it
        // through RunFunctionAsync under the same port context.
        public Task SetProgramAsync(string sessionId, string port, string program)
        {
            string methodName = this.LogCall(nameof(SetProgramAsync), sessionId, port);

            return this.RunActionAsyncWait(
            () => { return Service.SetProgramAsync(sessionId, port, program); },
            PortContext(sessionId, port),
            methodName);
        }

        // Clears only the settings named in eusNames. The overload below passes no names and
        // leaves the choice of settings to the service.
        public Task ClearEndUserSettingsAsync(string sessionId, string port, string[] eusNames)
        {
            string methodName = this.LogCall(nameof(ClearEndUserSettingsAsync), sessionId, port);

            return this.RunActionAsyncWait(
            () => { return Service.ClearEndUserSettingsAsync(sessionId, port, eusNames); },
            PortContext(sessionId, port),
            methodName);
        }

        public Task ClearEndUserSettingsAsync(string sessionId, string port)
        {
            // Both overloads log under the same method name, so the log does not show which one
            // was called.
            string methodName = this.LogCall(nameof(ClearEndUserSettingsAsync), sessionId, port);

            return this.RunActionAsyncWait(
            () => { return Service.ClearEndUserSettingsAsync(sessionId, port); },
            PortContext(sessionId, port),
            methodName);
        }

        public Task<HiidData> GetHiidDataAsync(string sessionId, string port, IReadOnlyCollection<string> hiidPropertyNames)
        {
            // hiidPropertyNames is handed to the service unchanged, along with the same port
            // context used by SetHiidDataAsync.
            string methodName = this.LogCall(nameof(GetHiidDataAsync), sessionId, port);

            return this.RunFunctionAsync(
                () => { return Service.GetHiidDataAsync(sessionId, port, hiidPropertyNames); },
                PortContext(sessionId, port),
                methodName);
        }
    }
}
