/*
 * Exposes a Saga device to the Cosmos developer tooling as the MEF export named 'Saga'. The
 * importing constructor receives the SagaDevice and builds one adapter per feature area: GPIO,
 * analog input/output, buttons, debug log, boot and diagnostics. Each adapter keeps the device and
 * fetches its protocol on every call, so no protocol object is cached. The Get* properties decide
 * from the device's current mode which adapters are visible and return null when a feature is not
 * available, while GetProtocol hands out the protocol with no mode check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using CosmosInterfaces;

namespace Galmeria.Cosmos
{
    [Export("Saga", typeof(ICosmosDeveloper))]
    public partial class SagaDeveloper : OlympusDeveloper
    {
        /// <summary>
        /// Pin reads and writes forward to the Nautilus GPIO protocol calls, while port and pin
        /// counts and names come from board definition files selected by the board name the device
        /// reports.
        /// </summary>
        public class SagaNautilusGpio : IDeveloperNautilusGpio
        {
            public SagaNautilusGpio(SagaDevice device)
            {
                m_Device = device;

                // Definition files are read from the process working directory at construction
                // time, so a later change of directory or newly added files are not seen.
                m_Boards = BoardDefinition.CreateDefinitions(Environment.CurrentDirectory);
            }

            public bool ReadPinConfig(int port, int pin, out int Config, out int Status, out int Periph)
            {
                // Periph is zeroed first so that it has a value on every return path.
                Periph = 0;
                // int arguments are narrowed to byte, so in the default unchecked context a port
                // of 256 is sent as 0.
                bool retval = m_Device.GetProtocol().NautilusGPIOReadPinConfig((byte)port, (byte)pin, out byte status, out byte config);
                if (retval == false)
                {
                    Config = 0;
                    Status = 0;
                    return false;
                }
                Status = status;
                Config = config;

                // If this second read fails, Config and Status keep the values from the first read
                // while the method returns false. The err byte is not passed to the caller.
                bool retperip = m_Device.GetProtocol().NautilusGPIOReadPinPeriph((byte)port, (byte)pin, out byte err, out byte perip);
                if (retperip == false)
                {
                    Periph = 0;
                    return false;
                }
                Periph = perip;

                // retval is necessarily true here, because the false case has already returned.
                return retval;
            }

            public bool ReadPinValue(int port, int pin, out int Value, out int Status)
            {
                bool retval = m_Device.GetProtocol().NautilusGPIOReadPin((byte)port, (byte)pin, out byte status, out byte value);
                if (retval == false)
                {
                    Value = 0;
                    Status = 0;
                    return false;
                }
                Value = value;
                Status = status;

                return retval;
            }

            public bool WritePinConfig(int port, int pin, int configMode)
            {
                // Only the transport result decides the return value; the device status byte is
                // dropped.
                bool retval = m_Device.GetProtocol().NautilusGPIOConfigurePin((byte)port, (byte)pin, (byte)configMode, out byte status);
                if (retval == false)
                {
                    return false;

                }
                return true;
            }

            public bool WritePinValue(int port, int pin, int value)
            {
                // Only 0 and 1 reach the device: 0 clears the output and 1 sets it. Any other
                // value, such as 2, sends nothing and still returns true.
                if (value == 0)
                {
                    bool result = m_Device.GetProtocol().NautilusGPIOClearOutputPin((byte)port, (byte)pin, out byte status);
                    if (result == false)
                    {
                        return false;
                    }
                }
                else if (value == 1)
                {
                    bool result = m_Device.GetProtocol().NautilusGPIOSetOutputPin((byte)port, (byte)pin, out byte status);
                    if (result == false)
                    {
                        return false;
                    }
                }

                return true;
            }

            public int PortCount()
            {
                CheckBoardName();
                // An unknown board, including one with no definition file, makes each of these
                // queries return 0 or an empty string.
                if (m_Boards.ContainsKey(m_sBoard))
                {
                    return m_Boards[m_sBoard].PortCount;
                }
                return 0;
            }

            public int PinCount(int port)
            {
                CheckBoardName();
                if (m_Boards.ContainsKey(m_sBoard))
                {
                    return m_Boards[m_sBoard].PinCount(port);
                }
                return 0;
            }
            public string PinName(int port, int pin)
            {
                CheckBoardName();
                if (m_Boards.ContainsKey(m_sBoard))
                {
                    return m_Boards[m_sBoard].PinName(port, pin);
                }
                return "";
            }

            /// <summary>
            /// Asks the device for its board name only while the cached name is empty. An empty
            /// reply is therefore retried on the next query, and a non-empty one is kept for the
            /// adapter's lifetime.
            /// </summary>
            private void CheckBoardName()
            {
                if (m_sBoard == string.Empty)
                {
                    string sMj;
                    m_Device.GetBoard(out sMj);
                    m_sBoard = sMj;
                }
            }

            private SagaDevice m_Device;
            /// <summary>
            /// Empty means the name has not been fetched yet; CheckBoardName fills it on first use.
            /// </summary>
            private string m_sBoard = string.Empty;
            private Dictionary<string, BoardDefinition> m_Boards;
        }

        /// <summary>
        /// Forwards to the protocol's InputOutput calls and, for the analog outputs, reduces each
        /// result to the transport's success flag.
        /// </summary>
        public class SagaInputOutput : IDeveloperInputOutput
        {
            public SagaInputOutput(SagaDevice device)
            {
                m_Device = device;
            }

            public bool AnalogOutputSet(uint id, int value)
            {
                byte status;
                // The device status byte is not passed on; only whether the call succeeded is
                // reported.
                bool result = m_Device.GetProtocol().InputOutputAnalogOutputSet(id, value, out status);
                if (result == false)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            public bool AnalogOutputEnable(uint id, byte State)
            {
                byte status;
                bool result = m_Device.GetProtocol().InputOutputAnalogOutputEnable(id, State, out status);
                if (result == false)
                {
                    return false;
                }

                return true;
            }

            public bool AnalogOutputGet(uint Id, out int Value, out int Min, out int Max, out byte Type, out byte State, out char[] Descriptor)
            {
                Value = 0;
                Min = 0;
                Max = 0;
                Type = 0;
                State = 0;
                Descriptor = null;
                // The zero and null assignments above are overwritten by the protocol call, which
                // must assign every out parameter.
                bool result = m_Device.GetProtocol().InputOutputAnalogOutputGet(Id, out Value, out Min, out Max, out Type, out State, out Descriptor);
                if (result == false)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            public bool AnalogOutputCount(out uint Count)
            {
                Count = 0;
                bool result = m_Device.GetProtocol().InputOutputAnalogOutputCount(out Count);
                if (result == false)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }

            public bool AnalogOutputScalingGet(uint Id, out ushort Scaling)
            {
                Scaling = 0;
                byte status;
                bool result = m_Device.GetProtocol().InputOutputAnalogOutputScalingGet(Id, out Scaling, out status);
                if (result == false)
                    return false;
                return true;
            }

            public bool AnalogOutputScalingSet(uint Id, ushort Scaling)
            {
                byte status;
                bool result = m_Device.GetProtocol().InputOutputAnalogOutputScalingSet(Id, Scaling, out status);
                if (result == false)
                    return false;
                return true;
            }

            public string AnalogOutputName(uint Id)
            {
                // Names come from the fixed six-entry list below, not from the device. For
                // example, Id 3 gives 'STATUS_RED', and Id 6 or higher gives an empty string.
                if (Id < m_AnalogOutputNamesList.Count)
                    return m_AnalogOutputNamesList[(int)Id];
                else
                    return string.Empty;
            }

            public bool AnalogInputCount(out uint Count)
            {
                return m_Device.GetProtocol().InputOutputAnalogInputCount(out Count);
            }
            public bool AnalogInputInfo(uint Id, out int Min, out int Max, out byte Type, out byte State, out char[] Descriptor)
            {
                Min = 0;
                Max = 0;
                Type = 0;
                State = 0;
                Descriptor = null;
                return m_Device.GetProtocol().InputOutputAnalogInputInfo(Id, out Min, out Max, out Type, out State, out Descriptor);
            }

            public bool AnalogInputGet(uint Id, out int Value, out byte Status)
            {
                Value = 0;
                Status = 0;
                return m_Device.GetProtocol().InputOutputAnalogInputGet(Id, out Value, out Status);
            }

            /// <summary>
            /// Unlike the analog output setters, this passes the device status byte back to the
            /// caller.
            /// </summary>
            public bool AnalogInputEnable(uint id, byte State, out byte Status)
            {
                return m_Device.GetProtocol().InputOutputAnalogInputEnable(id, State, out Status);
            }

            SagaDevice m_Device;
            /// <summary>
            /// List position is the analog output id. SagaMechanicsTest's ID_ constants use the
            /// same order, for example id 2 for the blue power LED.
            /// </summary>
            List<string> m_AnalogOutputNamesList = new List<string> { "POWER_RED", "POWER_GREEN", "POWER_BLUE", "STATUS_RED", "STATUS_GREEN", "STATUS_BLUE" };
        }

        /// <summary>
        /// Forwards each call unchanged to the protocol; ButtonGet zeroes its out values before the
        /// call.
        /// </summary>
        public class SagaButton : IDeveloperButton
        {
            public SagaButton(SagaDevice device)
            {
                m_Device = device;
            }

            public bool CodecControlRead(byte Page, byte Address, out byte Value, out byte Status)
            {
                return m_Device.GetProtocol().CodecControlRead(Page, Address, out Value, out Status);
            }

            public bool ButtonCount(out uint Count)
            {
                return m_Device.GetProtocol().ButtonCount(out Count);
            }

            public bool ButtonGet(uint Id, out int Input, out int Stimuli, out byte Mode, out char[] Type, out char[] Descriptor)
            {
                Input = 0;
                Stimuli = 0;
                Mode = 0;
                Type = null;
                Descriptor = null;
                return m_Device.GetProtocol().ButtonGet(Id, out Input, out Stimuli, out Mode, out Type, out Descriptor);
            }

            public bool ButtonSet(uint Id, int Stimuli, byte Mode, out byte Status)
            {
                return m_Device.GetProtocol().ButtonSet(Id, Stimuli, Mode, out Status);
            }

            private SagaDevice m_Device;
        }

        /// <summary>
        /// Fires once, starts as soon as it is constructed, and records the firing in m_bElapsed so
        /// that a caller can poll it.
        /// </summary>
        private class OneShotTimer : System.Timers.Timer
        {
            public bool m_bElapsed;
            public OneShotTimer(int iPeriod)
            {
                AutoReset = false;
                Interval = iPeriod;
                Enabled = true;
                Elapsed += new System.Timers.ElapsedEventHandler(OneShotTimer_Elapsed);
            }

            private void OneShotTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
            {
                // System.Timers.Timer raises Elapsed on a thread-pool thread, so this flag is
                // written from a thread other than the one polling it.
                m_bElapsed = true;
            }
        }

        // Back door for our diagnostics screen.
        public SagaProtocol GetProtocol
        {
            // Returns the device's protocol in every device mode, unlike the mode-checked Get*
            // properties below.
            get
            {

                return m_Device.GetProtocol();
            }
        }

        private partial class SagaDebugLog : IDeveloperDebugLog
        {
            /// <summary>
            /// Each method is a direct pass-through to the matching DebugLogger protocol call.
            /// </summary>
            public SagaDebugLog( SagaDevice device )
            {
                m_Device = device;
            }

            public bool DebugLogCount( out byte Count )
            {
                return m_Device.GetProtocol().DebugLoggerCount( out Count );
            }

            public bool DebugLogInfo( byte Id, out char[] Descriptor )
            {
                return m_Device.GetProtocol().DebugLoggerInfo( Id, out Descriptor );
            }

            public bool DebugLogSourceCount( byte Id, out byte SourceCount )
            {
                return m_Device.GetProtocol().DebugLoggerSourceCount( Id, out SourceCount );
            }

            public bool DebugLogSourceInfo( byte Id, byte SourceId, out char[] Descriptor )
            {
                return m_Device.GetProtocol().DebugLoggerSourceInfo( Id, SourceId, out Descriptor );
            }

            public bool DebugLogTimeResolution( byte Id, out uint TicksPerSecond )
            {
                return m_Device.GetProtocol().DebugLoggerTimeResolution( Id, out TicksPerSecond );
            }

            public bool DebugLogDeleteEntry( byte Id, out byte Status )
            {
                return m_Device.GetProtocol().DebugLoggerDeleteEntry( Id, out Status );
            }

            public bool DebugLogTime( byte Id, out uint Time )
            {
                return m_Device.GetProtocol().DebugLoggerTime( Id, out Time );
            }

            private SagaDevice m_Device;
        }

        /// <summary>
        /// Adds auto power-off control on top of OlympusBoot; true is sent to the device as 1 and
        /// false as 0.
        /// </summary>
        private class SagaBoot : OlympusBoot
        {
            public SagaBoot(SagaDevice device)
                : base(device)
            {
                m_Device = device;
            }

            public override bool AutoPowerOffSet( bool Enabled )
            {
                return m_Device.GetProtocol().ServiceSetAutoPowerOff( Enabled ? (byte)1 : (byte)0 );
            }

            public override bool AutoPowerOffGet( out bool Enabled )
            {
                byte mode;
                bool result = m_Device.GetProtocol().ServiceGetAutoPowerOff( out mode );
                // Any non-zero mode reads as enabled. Enabled is computed even when the call
                // fails, so callers should check the return value before trusting it.
                Enabled = mode > 0;
                return result;
            }

            public override bool AutoPowerOffSupported()
            {
                // Auto power-off is reported as supported only while the device runs in App mode.
                if ( m_Device.DeviceMode == EDeviceMode.App )
                {
                    return true;
                }

                return false;
            }

            private SagaDevice m_Device;
        }

        /// <summary>
        /// MEF calls this with the imported SagaDevice. All adapters are created here, which
        /// includes reading the board definition files for the GPIO adapter.
        /// </summary>
        [ImportingConstructor]
        public SagaDeveloper([Import]SagaDevice device)
            : base( device )
        {
            m_Device = device;
            m_Boot = new SagaBoot( device );
            m_InputOutput = new SagaInputOutput( device );
            m_NautilusGpio = new SagaNautilusGpio( device );
            m_Button = new SagaButton( device );
            m_DebugLog = new SagaDebugLog( device );
            m_Diagnostics = new SagaDiagnostics( device );
        }

        public override IDeveloperNautilusGpio GetNautilusGpio
        {
            get
            {
                // GPIO access is offered only in App mode; in every other mode callers get null
                // and must check for it.
                if ( m_Device.DeviceMode == EDeviceMode.App )
                {
                    return m_NautilusGpio;
                }
                else
                {
                    return null;
                }
            }
        }

        public override IDeveloperInputOutput GetInputOutput
        {
            get
            {
                if ( m_Device.DeviceMode == EDeviceMode.App )
                {
                    return m_InputOutput;
                }
                else
                {
                    return null;
                }
            }
        }

        #region IDeveloper implementation

        public override IDeveloperButton GetButton
        {
            get
            {
                return null;
            }
        }

        public override IDeveloperDebugLog GetDebugLog
        {
            get
            {
                // The debug log is allowed in both App and Boot mode; other modes get null.
                if ( ( m_Device.DeviceMode == EDeviceMode.App ) ||
                     ( m_Device.DeviceMode == EDeviceMode.Boot ) )
                {
                    return m_DebugLog;
                }
                else
                {
                    return null;
                }
            }
        }

        public override IDeveloperDiagnostics GetDiagnostics
        {
            get
            {
                // Diagnostics, which hold the Saga mechanics and accelerometer tests, are
                // available only in App mode.
                if (m_Device.DeviceMode == EDeviceMode.App)
                {
                    return m_Diagnostics;
                }
                return null;
            }
        }

        #endregion

        private SagaInputOutput m_InputOutput;
        private SagaNautilusGpio m_NautilusGpio;
        private SagaButton m_Button;
        private SagaDebugLog m_DebugLog;
        private SagaDevice m_Device;
        private SagaDiagnostics m_Diagnostics;

    }
}
