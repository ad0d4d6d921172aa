/*
 * Outside view of the state machine: the current state and the slots where the owner plugs in the
 * preview collector and result callbacks.
 */
using System;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal interface IStateMachine
    {
        State CurrentState { get; set; }
        IMeasurementPreviewCollector MeasurementPreview { get; set; }
        Action<ExecutionResult> DeviceErrorOccurred { get; set; }
        Action<ExecutionResult, MeasurementOutput[]> TargetCalculated { get; set; }
        Action<ExecutionResult, MeasurementOutput[]> AudiometricDataCalculated { get; set; }
    }
}
