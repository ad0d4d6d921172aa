/*
 * What a state object can see of its machine: logging, the device accessor, a request to change
 * state, a way to record errors, the shared selection cache and setup configuration, the live
 * preview collector, the three result callbacks, the measurement session and the cached max SPL
 * list.
 */
using System;
using System.Collections.Generic;
using Gallavia.FittingSystem;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal interface IStateContext
    {
        ILogging Logging { get; }
        ISelmeMexAccessor Accessor { get; }
        void GoToState(StateType newState);
        /// <summary>
        /// Records error data without changing state; a caller still has to call GoToState to enter
        /// Error.
        /// </summary>
        void UpdateErrorData(ExecutionResult result);
        void IntializeCurrentSelection();
        SelectionCache SelectionCache { get; }
        SetupConfiguration SetupConfiguration { get; set; }
        IMeasurementPreviewCollector MeasurementPreview { get; }
        Action<ExecutionResult> DeviceErrorOccurred { get; }
        Action<ExecutionResult, MeasurementOutput[]> TargetCalculated { get; }
        Action<ExecutionResult, MeasurementOutput[]> AudiometricDataCalculated { get; }
        MeasurementSession MeasurementSession { get; }
        List<IMaxTMSPL> AvailableDeviceMaxSPLs { get; set; }
    }
}
