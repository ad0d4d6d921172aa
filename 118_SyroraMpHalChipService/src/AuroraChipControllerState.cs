/*
 * A mutable per-port record that a controller shares with each state object and execution context
 * it creates. It holds connection facts such as chip mode, session type, the current state enum,
 * the memory map manager and instrument verification data.
 */
using System;
using System.Collections.Generic;
using Syrora.MpHal.ChipService.PreConnection;
using Syrora.MpHal.ChipService.StateMachine;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.ChipService
{
    internal class AuroraChipControllerState
    {
        public AuroraChipControllerState(string port)
        {
            Port = port;
            this.CurrentSessionType = SessionType.NotConnected; // Uninitialized
        }

        public string? ChipMode { get; set; }

        /// <summary>
        /// Fixed at construction; the controller's Port property reads it.
        /// </summary>
        public string Port { get; }

        public HiidData? InitializedHiid { get; set; }

        public SessionType CurrentSessionType { get; set; }

        public bool IsSafetyUnmuted { get; set; }

        public int ActualSlot { get; set; }

        public IMemoryMapManager? MemoryMapManager { get; set; }

        public SerialNumber? LastInstrumentVerificationSerial { get; set; }

        public IEnumerable<IVariable>? BuildTimeControlAndProgramCycleSetup { get; set; }

        public IVariable[]? BuildTimeVariables { get; set; }

        public DateTime LastInstrumentVerificationTime { get; set; }

        public bool SkipEnterControlledState { get; set; }

        public IMemoryMapContainer? DefaultProductionSettings { get; set; }

        /// <summary>
        /// Written by ChangeState before the new state object is built; GetConnectionState derives
        /// its answer from it.
        /// </summary>
        public ChipControllerState CurrentState { get; set; }

        public bool IsSessionOpenedWithDfi { get; set; }
    }
}
