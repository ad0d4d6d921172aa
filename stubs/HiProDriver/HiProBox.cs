// Stand-in for the HI-PRO driver: a HI-PRO 2 box on USB with no hearing instrument on its lines.
using System;
using System.Text;
using Syrora.MpHal.MediumService.Common.HiPro;

namespace HiProDriver.StandIn
{
    /// <summary>
    /// The driver calls of one HI-PRO 2 box attached over USB. Login needs the window handle the
    /// driver posts its messages to and the USB driver selected; every I/O call needs a login.
    /// No instrument is connected, so the input lines read idle (all bits high).
    /// Error codes: 1 = not logged in, 2 = no box on the selected interface, 3 = COM port locked
    /// by another user, 4 = invalid parameter.
    /// </summary>
    public sealed class HiProBox : ISafeNativeMethods
    {
        public const string Name = "HI-PRO VER 02";
        private readonly object sync = new object();
        private bool useUsbDriver;
        private bool loggedIn;
        private bool comPortLocked;
        private byte lastError;

        public HiProBox(string serialNumber = "HP200417", string firmwareVersion = "3.01", string driverVersion = "4.2.0")
        {
            SerialNumber = serialNumber;
            FirmwareVersion = firmwareVersion;
            DriverVersion = driverVersion;
        }

        public string SerialNumber { get; }
        public string FirmwareVersion { get; }
        public string DriverVersion { get; }
        public bool IsLoggedIn { get { lock (sync) { return loggedIn; } } }
        public Channel SelectedChannel { get; private set; }

        public bool Login(nint hWnd)
        {
            lock (sync)
            {
                if (hWnd == IntPtr.Zero)
                {
                    return Fail(4);
                }

                if (!useUsbDriver)
                {
                    return Fail(2);
                }

                loggedIn = true;
                return Ok();
            }
        }

        public bool Logout()
        {
            lock (sync)
            {
                if (!loggedIn)
                {
                    return Fail(1);
                }

                loggedIn = false;
                comPortLocked = false;
                return Ok();
            }
        }

        /// <summary>
        /// The box is on USB, not on a serial port.
        /// </summary>
        public bool SetComSettings(StringBuilder ComParam, bool Save) => Fail(2);

        public bool SetUsbSettings(bool UseUsbDrv, bool Save, bool Test)
        {
            lock (sync)
            {
                useUsbDriver = UseUsbDrv;
                return UseUsbDrv ? Ok() : Fail(2);
            }
        }

        public bool LockComPort()
        {
            lock (sync)
            {
                if (!useUsbDriver)
                {
                    return Fail(2);
                }

                if (comPortLocked)
                {
                    return Fail(3);
                }

                comPortLocked = true;
                return Ok();
            }
        }

        public bool UnLockComPort()
        {
            lock (sync)
            {
                comPortLocked = false;
                return Ok();
            }
        }

        public bool GetSystemID(StringBuilder Name, StringBuilder MonVersion, StringBuilder Version, StringBuilder SerialNo, StringBuilder DLLVersion)
        {
            lock (sync)
            {
                if (!loggedIn)
                {
                    return Fail(1);
                }

                Name.Clear().Append(HiProBox.Name);
                MonVersion.Clear().Append(FirmwareVersion);
                Version.Clear().Append(FirmwareVersion);
                SerialNo.Clear().Append(SerialNumber);
                DLLVersion.Clear().Append(DriverVersion);
                return Ok();
            }
        }

        /// <summary>
        /// A HI-PRO 2 supports high speed.
        /// </summary>
        public bool GetDeviceType(ref bool DeviceType)
        {
            lock (sync)
            {
                if (!loggedIn)
                {
                    return Fail(1);
                }

                DeviceType = true;
                return Ok();
            }
        }

        public bool SetSelectedHI(Channel Ear)
        {
            lock (sync)
            {
                if (!loggedIn)
                {
                    return Fail(1);
                }

                SelectedChannel = Ear;
                return Ok();
            }
        }

        /// <summary>
        /// Nothing drives the input lines, so every received bit reads high.
        /// </summary>
        public bool GetInputData(ref BitStream bitStream)
        {
            lock (sync)
            {
                if (!loggedIn)
                {
                    return Fail(1);
                }

                if (bitStream.DataBlock == IntPtr.Zero)
                {
                    return Fail(4);
                }

                var idle = new byte[bitStream.BlockSize];
                Array.Fill(idle, (byte)0xFF);
                System.Runtime.InteropServices.Marshal.Copy(idle, 0, bitStream.DataBlock, idle.Length);
                return Ok();
            }
        }

        /// <summary>
        /// An I2C transfer gets no acknowledge: no instrument on the line (status 1 = no ACK).
        /// </summary>
        public bool StartIICWrite(ushort ClockStartBit, ushort BlockSize, ref byte Status)
        {
            lock (sync)
            {
                if (!loggedIn)
                {
                    return Fail(1);
                }

                Status = 1;
                return Ok();
            }
        }

        public bool StartIICRead(ushort BlockSize, ref byte Status) => StartIICWrite(0, BlockSize, ref Status);

        public bool SetEnableIO(bool Enable) => LoggedInOk();
        public bool StartDataOutput(ushort ClockStartBit, ushort ClockStopBit) => ClockStartBit <= ClockStopBit ? LoggedInOk() : Fail(4);
        public bool StartDataInput(ushort RepeatCount) => LoggedInOk();
        public bool SetOutputBitStream(ref BitStream bitStream) => LoggedInOk();
        public bool SetHIInterfaceToDefault() => LoggedInOk();
        public bool SetOutputVoltage(byte VOut) => LoggedInOk();
        public bool SetEnable50mAbat(bool Enable) => LoggedInOk();
        public bool SetProgrammingVoltage(byte value) => LoggedInOk();
        public bool SetInputThresholdVoltage(byte value) => LoggedInOk();
        public bool SetOutput4Specification(byte LowSpec, byte HighSpec, byte UpDownSpec) => LoggedInOk();
        public bool SetOutput3Specification(byte LowSpec, byte HighSpec, byte UpDownSpec) => LoggedInOk();
        public bool SetSynchComSpec(byte DataPin, byte ClockPin, bool TrigOnEdgeDown) => LoggedInOk();
        public bool SetIICComSpec(byte DataPin, byte Speed, byte SendAck, byte DevAddr) => LoggedInOk();
        public bool SetTimingSpec(ushort Period) => Period > 0 ? LoggedInOk() : Fail(4);
        public bool SetOutputDataLines(byte LineData) => LoggedInOk();
        public bool SetHighSpeedTimingSpec(ushort Period, bool LegacyTiming) => Period > 0 ? LoggedInOk() : Fail(4);
        public bool AllocateOutputBuffer(ushort BufSize) => BufSize > 0 ? LoggedInOk() : Fail(4);
        public bool SetInitialTimeout(ushort TimeOut) => LoggedInOk();
        public bool SystemReset() => LoggedInOk();

        public string GetErrorString(byte lastErrorCode)
        {
            switch (lastErrorCode)
            {
                case 0: return "No error";
                case 1: return "Not logged in";
                case 2: return "No HI-PRO found on the selected interface";
                case 3: return "The COM port is locked by another user";
                case 4: return "Invalid parameter";
                default: return "Unknown error " + lastErrorCode;
            }
        }

        public byte GetLastHiProError()
        {
            lock (sync)
            {
                return lastError;
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                loggedIn = false;
                comPortLocked = false;
            }
        }

        private bool LoggedInOk()
        {
            lock (sync)
            {
                return loggedIn ? Ok() : Fail(1);
            }
        }

        private bool Ok()
        {
            lastError = 0;
            return true;
        }

        private bool Fail(byte error)
        {
            lastError = error;
            return false;
        }
    }
}
