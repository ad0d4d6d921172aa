// Stand-in for the si_sl ExpressLink driver: one ExpressLink programmer on USB with no hearing instrument on its I2C lines.
using System;
using System.Globalization;
using Syrora.MpHal.MediumService.Windows.ExpressLink;

namespace ExpressLinkDriver.StandIn
{
    /// <summary>
    /// The six driver calls of one ExpressLink box. Programmer commands answer from the box's own
    /// state (status with firmware version, serial number, programming speed); I2C transfers to
    /// an instrument time out because none is connected. Error codes are the si_sl ones
    /// (0 success, 0x06 invalid parameter, 0x0d read timed out).
    /// </summary>
    public sealed class ExpressLinkBox : IExpressLinkDriver
    {
        private const int Success = 0x00;
        private const int InvalidParameter = 0x06;
        private const int ReadTimedOut = 0x0d;
        private const int StatusRequest = 0x80;
        private const int SetVoltageLevel = 0x82;
        private const int SetProgrammingSpeed = 0x84;
        private const int ReadSerialNumber = 0x8b;
        private readonly object sync = new object();
        private int lastErrorCode;

        public ExpressLinkBox(Version firmwareVersion = null, uint serialNumber = 0x00A1C3F5)
        {
            FirmwareVersion = firmwareVersion ?? new Version(4, 8, 1);
            SerialNumber = serialNumber;
        }

        public Version FirmwareVersion { get; }
        public uint SerialNumber { get; }
        public int ProgrammingSpeedByte { get; private set; } = 0x10;
        public int VoltageLevel { get; private set; }

        public string ReceiveCommandHex(string port, string sendData, int bitsToSend, int bitsToReceive, int readTimeout)
        {
            lock (sync)
            {
                if (string.IsNullOrEmpty(port) || !IsHex(sendData) || bitsToSend != sendData.Length * 4 || bitsToReceive < 0)
                {
                    return Fail(InvalidParameter);
                }

                return Fail(ReadTimedOut);
            }
        }

        public string GetCommandResponseHex(int readTimeout)
        {
            lock (sync)
            {
                return Fail(ReadTimedOut);
            }
        }

        public void SendProgrammerCommandHex(int command, int bitsToSend, bool sendLengthWithCommand, string data)
        {
            lock (sync)
            {
                if (!IsHex(data ?? string.Empty))
                {
                    Fail(InvalidParameter);
                    return;
                }

                switch (command)
                {
                    case SetProgrammingSpeed when !string.IsNullOrEmpty(data):
                        ProgrammingSpeedByte = int.Parse(data.Substring(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                        break;
                    case SetProgrammingSpeed:
                        ProgrammingSpeedByte = bitsToSend;
                        break;
                    case SetVoltageLevel when !string.IsNullOrEmpty(data):
                        VoltageLevel = int.Parse(data.Substring(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                        break;
                    default:
                        Fail(InvalidParameter);
                        return;
                }

                lastErrorCode = Success;
            }
        }

        public string ReceiveProgrammerCommandHex(int command, int bitsToReceive, bool sendLengthWithCommand)
        {
            lock (sync)
            {
                string answer;
                switch (command)
                {
                    case StatusRequest:
                        // Status byte, then the firmware version: major*10 + minor, build.
                        answer = "00" + (FirmwareVersion.Major * 10 + FirmwareVersion.Minor).ToString("X2", CultureInfo.InvariantCulture)
                                 + Math.Max(FirmwareVersion.Build, 0).ToString("X2", CultureInfo.InvariantCulture);
                        break;
                    case ReadSerialNumber:
                        answer = SerialNumber.ToString("X8", CultureInfo.InvariantCulture);
                        break;
                    default:
                        return Fail(InvalidParameter);
                }

                var hexDigits = bitsToReceive / 4;
                if (hexDigits <= 0)
                {
                    return Fail(InvalidParameter);
                }

                lastErrorCode = Success;
                return answer.Length >= hexDigits ? answer.Substring(0, hexDigits) : answer.PadRight(hexDigits, '0');
            }
        }

        public int GetLastErrorCode()
        {
            lock (sync)
            {
                return lastErrorCode;
            }
        }

        public int GetStatus()
        {
            lock (sync)
            {
                return lastErrorCode == Success ? 0 : 1;
            }
        }

        public void Dispose()
        {
        }

        private string Fail(int errorCode)
        {
            lastErrorCode = errorCode;
            return string.Empty;
        }

        private static bool IsHex(string text)
        {
            foreach (var c in text)
            {
                if (!Uri.IsHexDigit(c))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
