/*
 * Forwards fitting requests to the HAL fitting manager, converting device data, HIID data, options
 * and logged data between HAL and business-logic types. The two device data calls also translate
 * HAL exceptions: a corrupted instrument error on reading and a chip service error on writing are
 * rethrown as their business-logic counterparts. The adapter holds no state besides the injected
 * manager.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces.Exceptions;
using Galmeria.Phoenix.BusinessLogic.Fitting;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    [Export("HalManagerAdapter", typeof (IFittingManager), IsSingleton = true)]
    internal class FittingManagerAdapter : IFittingManager
    {
        private readonly Syrora.MpHal.FittingManager.IFittingManager fittingManager;

        [ImportingConstructor]
        public FittingManagerAdapter(Syrora.MpHal.FittingManager.IFittingManager fittingManager)
        {
            this.fittingManager = fittingManager;
        }

        public Task FlushDeviceDataAsync(string sessionId, string port, BusinessLogic.Fitting.FlushDeviceDataPersistanceOption persistanceOption)
        {
            // The persistence option is converted and read through .Value, so it has no null path.
            return fittingManager.FlushDeviceDataAsync(sessionId, port, persistanceOption.ToHalType().Value);
        }

        public string TransformDeviceDataToRuntimeEffects(DeviceData data)
        {
            // The only synchronous call here. A null device data argument reaches the HAL as null.
            return fittingManager.TransformDeviceDataToRuntimeEffects(data?.ToHalType());
        }

        public async Task<LoggedVCData> GetAllLoggedVCDataAsync(string sessionId, string port)
        {
            // ConfigureAwait(false) lets the conversion after the await run without resuming on a
            // captured context. Each awaiting method in this class uses the same pattern.
            var loggedVcData = await fittingManager.GetAllLoggedVCDataAsync(sessionId, port)
                .ConfigureAwait(false);

            // A null result from the HAL is returned as null rather than converted.
            return loggedVcData?.ToPhoenixType();
        }

        public async Task<AdaptationProgressData> GetAutoAdaptationCounterAsync(string sessionId, string port)
        {
            var adaptionCounter = await fittingManager.GetAutoAdaptationCounterAsync(sessionId, port)
                .ConfigureAwait(false);

            return adaptionCounter?.ToPhoenixType();
        }

        /// <summary>
        /// Scopes default to null and the retrieval option to None. Both are forwarded, the option
        /// after conversion to its HAL type.
        /// </summary>
        public async Task<DeviceData> GetDeviceDataAsync(string sessionId, string port, IReadOnlyDictionary<string, object> hipcConfiguration, string[] scopes = null, DeviceDataRetrievalOption retrievalOption = DeviceDataRetrievalOption.None)
        {
            try
            {
                var deviceData = await fittingManager.GetDeviceDataAsync(sessionId, port, hipcConfiguration, scopes, retrievalOption.ToHalType()).ConfigureAwait(false);

                return deviceData?.ToPhoenixType();
            }
            catch (CorruptedInstrumentException ex)
            {
                // The converted exception is thrown as a new object, so its stack trace starts
                // here. Other exception types from the HAL propagate unchanged.
                throw ex?.ToPhoenixType();
            }
        }

        public async Task<HiidData> GetHiidDataAsync(string sessionId, string port, IReadOnlyCollection<string> hiidPropertyNames)
        {
            var hiidData = await fittingManager.GetHiidDataAsync(sessionId, port, hiidPropertyNames)
                .ConfigureAwait(false);

            return hiidData?.ToPhoenixType();
        }

        public async Task<LoggedUsageData> GetLoggedUsageDataAsync(string sessionId, string port)
        {
            var loggedUsageData = await fittingManager.GetLoggedUsageDataAsync(sessionId, port)
                .ConfigureAwait(false);

            return loggedUsageData?.ToPhoenixType();
        }

        public Task<string> GetProgramAsync(string sessionId, string port)
        {
            return fittingManager.GetProgramAsync(sessionId, port);
        }

        /// <summary>
        /// Persistence defaults to None and, as in FlushDeviceDataAsync, is converted and read
        /// through .Value before the call.
        /// </summary>
        public async Task SetDeviceDataAsync(string sessionId, string port, DeviceData data, BusinessLogic.Fitting.SetDeviceDataPersistanceOption persistanceOption = BusinessLogic.Fitting.SetDeviceDataPersistanceOption.None)
        {
            try
            {
                // The call is awaited, so a chip service error raised while the task runs also
                // reaches this handler.
                await fittingManager.SetDeviceDataAsync(sessionId, port, data?.ToHalType(), persistanceOption.ToHalType().Value).ConfigureAwait(false);
            }
            catch (Syrora.MpHal.ChipService.ChipServiceException ex)
            {
                // Only ChipServiceException is translated. Any other failure of the HAL write
                // propagates as thrown, with its own stack trace.
                throw ex?.ToPhoenixType();
            }
        }

        public Task SetHiidDataAsync(string sessionId, string port, HiidData hiidData)
        {
            // A null HIID data argument reaches the HAL as null rather than converted.
            return fittingManager.SetHiidDataAsync(sessionId, port, hiidData?.ToHalType());
        }

        public Task SetProgramAsync(string sessionId, string port, string program)
        {
            return fittingManager.SetProgramAsync(sessionId, port, program);
        }

        /// <summary>
        /// Forwards the given setting names as they are. The overload below forwards no names and
        /// calls the HAL overload without them.
        /// </summary>
        public Task ClearEndUserSettingsAsync(string sessionId, string port, string[] eusNames)
        {
            return fittingManager.ClearEndUserSettingsAsync(sessionId, port, eusNames);
        }

        public Task ClearEndUserSettingsAsync(string sessionId, string port)
        {
            return fittingManager.ClearEndUserSettingsAsync(sessionId, port);
        }
    }
}
