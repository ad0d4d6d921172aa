/*
 * Wraps the native HI-PRO interface behind IHiproWrapper, turning managed values into the byte and
 * ushort codes the native calls take. The Do* operations forward to the native methods, converting
 * volts, bit rates and pin-property strings. The throwing ones turn a false native result into a
 * MediumException from CreateMediumServiceException, which adds the device's last error code and
 * text. Login is delegated to a handler built in the constructor and given this wrapper, while
 * SetupComPort scans non-Bluetooth serial ports for a device that answers Login. The FTDI helpers
 * open every closed device except a chosen one and hand the handles back to the caller to close.
 * The IIC and bit-stream calls route every exception through HandleException, which may reset the
 * device and always rethrows.
 */
namespace Syrora.MpHal.MediumService.Common.HiPro
{
    using Microsoft.Extensions.DependencyInjection.Extensions;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.ExceptionServices;
    using System.Security;
    using System.Text;
    using System.Threading;
    using Syrora.MpHal.LoggingInterface;

    /// <summary>
    /// Base class for wrapping native Hi-pro safe methods
    /// </summary>
    public abstract class HiproWrapperBase : IHiproWrapper
    {
        /// <summary>
        /// Gets the underlying SafeNativeMethods
        /// </summary>
        public ISafeNativeMethods SafeNativeMethods => safeNativeMethods;

        /// <summary>
        /// Every device operation goes through this object, and it is disposed together with the
        /// wrapper.
        /// </summary>
        private readonly ISafeNativeMethods safeNativeMethods;

        /// <summary>
        /// Gets the underlying SafeFtd2xxNativeMethods
        /// </summary>
        public ISafeFtd2xxNativeMethods SafeFtd2XxNativeMethods => safeFtd2xxNativeMethods;

        /// <summary>
        /// Used only by the FTDI device helpers for listing, opening and closing devices.
        /// </summary>
        private readonly ISafeFtd2xxNativeMethods safeFtd2xxNativeMethods;

        /// <summary>
        /// Gets the underlying <see cref="ILoginHandler"/> implementation
        /// </summary>
        public ILoginHandler LoginHandler => loginHandler;

        /// <summary>
        /// Handed to the login handler for its message handle and disposed together with the
        /// wrapper.
        /// </summary>
        private readonly IMessageHandleProvider messageHandleProvider;
        /// <summary>
        /// Source of the serial port names that SetupComPort walks; it must be non-null before
        /// SetupComPort runs.
        /// </summary>
        private readonly IPortsProvider portsProvider;
        /// <summary>
        /// Null when no logger provider is given, which is why every log call goes through the
        /// null-conditional operator.
        /// </summary>
        private readonly ILogger logger;
        private readonly ILoginHandler loginHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="HiproWrapperBase"/> class
        /// </summary>
        /// <param name="safeNativeMethods">The safe native methods</param>
        /// <param name="safeFtd2xxNativeMethods">The safe Ftd2xx native methods</param>
        /// <param name="loginHandlerFactory">The login handler factory</param>
        /// <param name="messageHandleProvider">The message handle provider</param>
        /// <param name="portsProvider">The ports provider</param>
        /// <param name="loggerProvider">The logger provider</param>
        public HiproWrapperBase(
            ISafeNativeMethods safeNativeMethods,
            ISafeFtd2xxNativeMethods safeFtd2xxNativeMethods,
            ILoginHandlerFactory loginHandlerFactory,
            IMessageHandleProvider messageHandleProvider,
            IPortsProvider portsProvider,
            ILoggerProvider loggerProvider)
        {
            ArgumentNullException.ThrowIfNull(safeNativeMethods);
            ArgumentNullException.ThrowIfNull(safeFtd2xxNativeMethods);
            ArgumentNullException.ThrowIfNull(loginHandlerFactory);

            this.messageHandleProvider = messageHandleProvider;
            this.portsProvider = portsProvider;
            // The factory receives this wrapper before the two native-method fields are assigned,
            // so Create may only store the reference and must not call back into the wrapper.
            this.loginHandler = loginHandlerFactory.Create(this, this.messageHandleProvider);

            this.safeNativeMethods = safeNativeMethods;
            this.safeFtd2xxNativeMethods = safeFtd2xxNativeMethods;
            // The logger is named after the runtime type, so a derived wrapper logs under its own
            // class name.
            this.logger = loggerProvider?.GetLogger(this.GetType().ToString());
        }

        /// <summary>
        /// Maps a pull impedance to the native spec code: None is 0, and 3 k, 10 k, 20 k and 50 k
        /// become 4, 5, 6 and 7. 500 ohm and 1 k throw NotSupportedException, and any value outside
        /// the enum throws ArgumentOutOfRangeException.
        /// </summary>
        private static int Convert(Impedance impedance)
        {
            switch (impedance)
            {
                case Impedance.None:
                    return 0;
                case Impedance.PullUpDown500Ohm:
                case Impedance.PullUpDown1KOhm:
                    throw new NotSupportedException(string.Format(
                        CultureInfo.InvariantCulture,
                        "SetOutputSpecification(): Invalid PullUp/Down impedance: {0}",
                        impedance));
                case Impedance.PullUpDown3KOhm:
                    return 4;
                case Impedance.PullUpDown10KOhm:
                    return 5;
                case Impedance.PullUpDown20KOhm:
                    return 6;
                case Impedance.PullUpDown50KOhm:
                    return 7;
                default:
                    throw new ArgumentOutOfRangeException(
                        nameof(impedance),
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "SetOutputSpecification(): Invalid PullUp/Down impedance: {0}",
                            impedance));
            }
        }

        /// <summary>
        /// Packs a pin's low and high levels into three bytes. A level without impedance sends its
        /// voltage enum value as its spec. A level with impedance sends its impedance code and puts
        /// its voltage in upDown. There is only one upDown byte, so when both levels have impedance
        /// the high level's voltage overwrites the low one, and with neither it stays 0. Example:
        /// low is 10 k and high is None, giving lowSpec 5, upDown as the low voltage's value and
        /// highSpec as the high voltage's value.
        /// </summary>
        private static void SetOutputPinSpecification(
            OutputPinSpecification specification,
            out byte upDown,
            out byte lowSpec,
            out byte highSpec)
        {
            upDown = 0;
            if (specification.LowLevel.PullUpDownImpedance == Impedance.None)
            {
                lowSpec = (byte)specification.LowLevel.PullUpDownVoltage;
            }
            else
            {
                lowSpec = (byte)Convert(specification.LowLevel.PullUpDownImpedance);
                upDown = (byte)specification.LowLevel.PullUpDownVoltage;
            }

            if (specification.HighLevel.PullUpDownImpedance == Impedance.None)
            {
                highSpec = (byte)specification.HighLevel.PullUpDownVoltage;
            }
            else
            {
                highSpec = (byte)Convert(specification.HighLevel.PullUpDownImpedance);
                upDown = (byte)specification.HighLevel.PullUpDownVoltage;
            }
        }

        /// <inheritdoc/>
        public bool SetupComPort(CancellationToken cancellationToken)
        {
            try
            {
                // Releases any earlier COM lock before scanning; the result of the unlock is not
                // checked.
                DoUnLockCOMPort();
                // Switches the driver settings with useUsbDrv false and save true, so the
                // SetComSettings and Login calls below work on the serial ports.
                SetupUsbPort(false, true, false);
                cancellationToken.ThrowIfCancellationRequested();

                var ports = this.portsProvider.Ports;

                if (ports.Any())
                {
                    for (var p = 0; p < ports.Length; p++)
                    {
                        if (!this.IsBluetoothComPort(ports[p]))
                        {
                            // The native setting string is the port value followed by ",19200", in
                            // a builder whose initial capacity is 20.
                            StringBuilder port = new(
                                this.portsProvider.GetPortValue(ports[p]) + ",19200",
                                20);

                            this.logger?.Debug(() => "Searching for HI-pro on COM port: '" + port + "'");

                            cancellationToken.ThrowIfCancellationRequested();

                            // Each candidate is saved as the COM setting and then probed with
                            // Login. The first port where both calls succeed ends the scan with
                            // true and keeps that setting in place.
                            if (this.safeNativeMethods.SetComSettings(
                                port,
                                true))
                            {
                                cancellationToken.ThrowIfCancellationRequested();

                                if (this.safeNativeMethods.Login(this.loginHandler.MessageHandle))
                                {
                                    this.logger?.Info("HI-pro found on COM port: '" + port + "'");
                                    return true;
                                }
                            }

                            // Checked between ports as well, so a cancel takes effect before the
                            // next port is configured.
                            cancellationToken.ThrowIfCancellationRequested();
                        }
                    }
                }
            }
            catch (ObjectDisposedException e)
            {
                this.logger?.Error("Login() failed\r\nRegistry could not be read - ObjectDisposedException", e);
            }
            catch (SecurityException e)
            {
                this.logger?.Error("Login() failed\r\nRegistry could not be read - SecurityException", e);
            }
            catch (Exception e)
            {
                // Cancellation also lands here, because OperationCanceledException derives from
                // Exception, so a cancelled scan logs an error and returns false instead of
                // throwing.
                this.logger?.Error("Login() failed\r\n", e);
            }

            // Reached when there are no ports, when every port is a Bluetooth port, or when no
            // port answers the login.
            return false;
        }

        private bool IsBluetoothComPort(string port)
        {
            // Only the text after the last backslash is checked, or the whole name when there is
            // none. For example, a name ending in \BthModem0 matches BthModem, ignoring case, and
            // is skipped.
            var lastPart = port.Substring(port.LastIndexOf('\\') + 1);
            var bluetoothIdentifiers = new List<string> { "BtPort", "BthModem", "BthPort" };
            foreach (var identifier in bluetoothIdentifiers)
            {
                if (lastPart.Contains(identifier, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.logger?.Debug(() => "COM port discarded (Bluetooth virtual COM port): '" + port + "'");
                    return true;
                }
            }

            return false;
        }

        /// <inheritdoc/>
        public bool SetupUsbPort(bool useUsbDrv, bool save, bool test)
        {
            try
            {
                // Any exception from the native call is reported as false, the same as a refused
                // setting.
                return this.safeNativeMethods.SetUsbSettings(useUsbDrv, save, test);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <inheritdoc/>
        public MediumException CreateMediumServiceException(string errorMessage)
        {
            // Returns the exception rather than throwing it, which is why callers write throw
            // CreateMediumServiceException(...).
            this.logger?.Error(errorMessage);
            // The code is read first so it is still available to the fallback message when
            // GetErrorString throws.
            var lastError = this.safeNativeMethods.GetLastHiProError();
            try
            {
                var hiproMessage = this.safeNativeMethods.GetErrorString(lastError);
                // The message holds three lines: the native error text, the caller's message, then
                // the numeric code.
                var mediumServiceException = new MediumException(
                                $"{hiproMessage}{Environment.NewLine}" +
                                $"{errorMessage}{Environment.NewLine}" +
                                $"{lastError}");

                // HandleException looks up this same LastError key in the exception's Data.
                mediumServiceException.Data.Add("LastError", lastError);
                return mediumServiceException;
            }
            catch
            {
                // The fallback joins the message and code with no separator, so "SetEnableIO()
                // failed" with code 5 becomes "SetEnableIO() failed5".
                return new MediumException(errorMessage + lastError);
            }
        }

        /// <summary>
        /// Logs the exception and then always throws, so it never returns normally; the catch
        /// blocks that call it end the method.
        /// </summary>
        private void HandleException(Exception exception, string errorMessage)
        {
            this.logger?.Error(errorMessage, exception);

            // A byte LastError entry equal to 0x28 triggers a device SystemReset before the
            // exception goes on.
            if (exception.Data["LastError"] is byte lastError && lastError == 0x28)
            {
                this.safeNativeMethods.SystemReset();
                this.logger?.Debug("Hipro is reset");
            }

            // This is an exact type match, so derived types are not wrapped; an
            // AccessViolationException becomes a MediumException with the original as its inner
            // exception.
            if (exception.GetType() == typeof(AccessViolationException))
            {
                throw new MediumException(errorMessage, exception);
            }

            // Every other exception, including MediumExceptions built by
            // CreateMediumServiceException, is thrown again as the same object.
            throw exception;
        }

        /// <inheritdoc/>
        public byte GetDataPin(IReadOnlyDictionary<string, MediumProperty> mediumProperties)
        {
            return this.GetDataPin(mediumProperties, "Data");
        }

        /// <inheritdoc/>
        public byte GetClockPin(IReadOnlyDictionary<string, MediumProperty> mediumProperties)
        {
            return this.GetDataPin(mediumProperties, "Clock");
        }

        /// <inheritdoc/>
        public byte GetDataPin(IReadOnlyDictionary<string, MediumProperty> mediumProperties, string pinType)
        {
            // Both type properties must be present, otherwise the dictionary indexer throws
            // KeyNotFoundException. The values are compared case-sensitively with the requested
            // type.
            string pin3Type = mediumProperties["OutputPin3.Type"].ValueTyped<string>();
            string pin4Type = mediumProperties["OutputPin4.Type"].ValueTyped<string>();

            // Exactly one of the two pins must carry the type: pin 3 gives 1 and pin 4 gives 0,
            // while both or neither throw ArgumentException. For example, OutputPin3.Type Data and
            // OutputPin4.Type Clock give a data pin of 1 and a clock pin of 0.
            if ((pin3Type == pinType) && (pin4Type == pinType))
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture,
                    "Both pins are assigned as {0}",
                    pinType));
            }

            if (pin3Type == pinType)
            {
                return 1;
            }

            if (pin4Type == pinType)
            {
                return 0;
            }

            throw new ArgumentException(
                string.Format(CultureInfo.InvariantCulture,
                "No pin is assigned to {0}!",
                pinType));
        }

        /// <inheritdoc/>
        public string[] GetAllClosedFtdiDevicesIds()
        {
            return this.safeFtd2xxNativeMethods.GetAllIdsOfClosedDevices();
        }

        /// <inheritdoc/>
        public bool OpenFtdiDeviceById(string deviceId, out nint handle)
        {
            return this.safeFtd2xxNativeMethods.OpenDeviceById(deviceId, out handle);
        }

        /// <inheritdoc/>
        public bool CloseFtdiDevice(nint handle)
        {
            return this.safeFtd2xxNativeMethods.CloseDevice(handle);
        }

        /// <inheritdoc/>
        public IEnumerable<nint> OpenClosedFtdiDevicesExceptSelected(string selectedDeviceId)
        {
            // The caller owns every handle in the result and must close it with CloseFtdiDevice,
            // as LoginHandler does in its finally block.
            List<nint> openedHandles = new();

            // A null or empty id opens nothing and does not even list the devices.
            if (string.IsNullOrEmpty(selectedDeviceId))
            {
                return openedHandles;
            }

            string[] closedDeviceIds = this.GetAllClosedFtdiDevicesIds();

            // The chosen device must itself be among the closed devices; otherwise nothing is
            // opened and the exception lists the ids that were found.
            if (!closedDeviceIds.Contains(selectedDeviceId))
            {
                throw new MediumException($"The selected device ID [{selectedDeviceId}] was not part of closed devices [{string.Join(",", closedDeviceIds)}]");
            }

            // Example: with closed ids A, B and C and B selected, A and C are opened and their
            // handles returned while B stays closed.
            for (var i = 0; i < closedDeviceIds.Length; i++)
            {
                var deviceId = closedDeviceIds[i];
                if (deviceId != selectedDeviceId)
                {
                    var success = this.OpenFtdiDeviceById(deviceId, out nint handle);

                    // A device that fails to open is skipped without error and adds no handle.
                    if (success)
                    {
                        openedHandles.Add(handle);
                    }
                }
            }

            return openedHandles;
        }

        public bool DoLogin(CancellationToken cancellationToken, ConnectionTypes connectionType, string deviceId)
        {
            // The handler tries USB first and falls back to a COM port scan, so a serial
            // connection can come from SetupComPort on this wrapper.
            return this.loginHandler.Login(cancellationToken, connectionType, deviceId);
        }

        public void DoLogout()
        {
            // The handler's bool result is dropped, and a failed native logout surfaces as a
            // MediumException.
            this.loginHandler.DoForcedLogout();
        }

        /// <inheritdoc/>
        public void DoSetOutputVoltage(double VOut)
        {
            // Maps volts onto a byte centred on 128 at 128/3 steps per volt: 0 V gives 128, 1.5 V
            // gives 192 and -1.5 V gives 64.
            if (!this.safeNativeMethods.SetOutputVoltage(
                (byte)(VOut * 128.0 / 3.0 + 128.0)))
            {
                throw this.CreateMediumServiceException("SetOutputVoltage() failed");
            }
        }

        /// <inheritdoc/>
        public void DoSetEnable50MilliampBattery(bool batteryCurrent)
        {
            if (!this.safeNativeMethods.SetEnable50mAbat(batteryCurrent))
            {
                throw this.CreateMediumServiceException("SetEnable50mAbat() failed");
            }
        }

        /// <inheritdoc/>
        public void DoSetProgrammingVoltage(double value)
        {
            // Offset 120 at 128/17 steps per volt, with the fraction truncated by the cast: 0 V
            // gives 120, 1 V gives 127.53 and so 127, and 8.5 V gives 184.
            if (!this.safeNativeMethods.SetProgrammingVoltage((byte)(value * 128.0 / 17.0 + 120.0)))
            {
                throw this.CreateMediumServiceException("SetProgrammingVoltage() failed");
            }
        }

        /// <inheritdoc/>
        public void DoSetInputThresholdVoltage(double value)
        {
            // An inverted scale of 128 minus value·128/3: 0 V gives 128, 1.5 V gives 64 and 3 V
            // gives 0.
            if (!this.safeNativeMethods.SetInputThresholdVoltage((byte)-((value * 128.0 / 3.0) - 128.0)))
            {
                throw this.CreateMediumServiceException("SetInputThresholdVoltage() failed");
            }
        }

        /// <summary>
        /// Matches the property text exactly and case-sensitively. Null or empty text throws
        /// ArgumentNullException, and any other unknown text throws ArgumentOutOfRangeException.
        /// </summary>
        private static Voltage ConvertToVoltageEnum(string voltage)
        {
            if (string.IsNullOrEmpty(voltage))
            {
                throw new ArgumentNullException(
                    nameof(voltage),
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "ConvertToVoltageEnum(): Invalid Voltage: {0}",
                        voltage));
            }

            switch (voltage)
            {
                case "Ground": return Voltage.Ground;
                case "OutputVoltage": return Voltage.OutputVoltage;
                case "BatteryVoltage": return Voltage.BatteryVoltage;
                case "VoltageSupply": return Voltage.VoltageSupply;
                default: throw new ArgumentOutOfRangeException(
                            nameof(voltage),
                            string.Format(
                                CultureInfo.InvariantCulture,
                                "ConvertToVoltageEnum(): Invalid Voltage: {0}",
                                voltage));
            }
        }

        /// <summary>
        /// Follows the same rules as Convert: 500 ohm and 1 k are rejected here already with
        /// NotSupportedException, before any native code is computed.
        /// </summary>
        private static Impedance ConvertToImpedanceEnum(string impedance)
        {
            if (string.IsNullOrEmpty(impedance))
            {
                throw new ArgumentNullException(
                    nameof(impedance),
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "ConvertToImpedanceEnum(): Invalid PullUp/Down impedance: {0}",
                        impedance));
            }

            switch (impedance)
            {
                case "None": return Impedance.None;
                case "PullUpDown500Ohm":
                case "PullUpDown1KOhm":
                    throw new NotSupportedException(string.Format(
                        CultureInfo.InvariantCulture,
                        "ConvertToImpedanceEnum(): Invalid PullUp/Down impedance: {0}",
                        impedance));
                case "PullUpDown3KOhm": return Impedance.PullUpDown3KOhm;
                case "PullUpDown10KOhm": return Impedance.PullUpDown10KOhm;
                case "PullUpDown20KOhm": return Impedance.PullUpDown20KOhm;
                case "PullUpDown50KOhm": return Impedance.PullUpDown50KOhm;
                default: throw new ArgumentOutOfRangeException(
                            nameof(impedance),
                            string.Format(
                                CultureInfo.InvariantCulture,
                                "ConvertToImpedanceEnum(): Invalid PullUp/Down impedance: {0}",
                                impedance));
            }
        }

        /// <inheritdoc/>
        public void DoSetOutput4Specification(IReadOnlyDictionary<string, MediumProperty> mediumProperties)
        {
            // Reads all seven OutputPin4 properties first, so a missing key throws before anything
            // reaches the device.
            var specification = new OutputPinSpecification();

            string pinType = mediumProperties["OutputPin4.Type"].ValueTyped<string>();
            string lowLevelImpedance =
                    mediumProperties["OutputPin4.LowLevel.Impedance"].ValueTyped<string>();
            string lowLevelVoltage =
                mediumProperties["OutputPin4.LowLevel.Voltage"].ValueTyped<string>();
            string highLevelImpedance =
                mediumProperties["OutputPin4.HighLevel.Impedance"].ValueTyped<string>();
            string highLevelVoltage =
                mediumProperties["OutputPin4.HighLevel.Voltage"].ValueTyped<string>();
            string dataInputImpedance =
                mediumProperties["OutputPin4.DataInput.Impedance"].ValueTyped<string>();
            string dataInputVoltage =
                mediumProperties["OutputPin4.DataInput.Voltage"].ValueTyped<string>();

            // Each conversion throws on an unrecognised string, so one bad property stops the call
            // before any native setting is made.
            specification.PinType = pinType;
            specification.LowLevel.PullUpDownImpedance = ConvertToImpedanceEnum(lowLevelImpedance);
            specification.LowLevel.PullUpDownVoltage = ConvertToVoltageEnum(lowLevelVoltage);
            specification.HighLevel.PullUpDownImpedance = ConvertToImpedanceEnum(highLevelImpedance);
            specification.HighLevel.PullUpDownVoltage = ConvertToVoltageEnum(highLevelVoltage);
            specification.DataInput.PullUpDownImpedance = ConvertToImpedanceEnum(dataInputImpedance);
            specification.DataInput.PullUpDownVoltage = ConvertToVoltageEnum(dataInputVoltage);

            SetOutputPinSpecification(
                specification,
                out byte upDown,
                out byte lowSpec,
                out byte highSpec);

            // The native argument order is low spec, high spec, then upDown.
            if (!this.safeNativeMethods.SetOutput4Specification(lowSpec, highSpec, upDown))
            {
                throw this.CreateMediumServiceException(
                    "SetOutput4Specification() failed");
            }
        }

        /// <inheritdoc/>
        public void DoSetOutput3Specification(IReadOnlyDictionary<string, MediumProperty> mediumProperties)
        {
            // Mirrors the pin 4 version using OutputPin3 keys and SetOutput3Specification; keep
            // the two methods in step.
            var specification = new OutputPinSpecification();

            string pinType = mediumProperties["OutputPin3.Type"].ValueTyped<string>();
            string lowLevelImpedance =
                mediumProperties["OutputPin3.LowLevel.Impedance"].ValueTyped<string>();
            string lowLevelVoltage =
                mediumProperties["OutputPin3.LowLevel.Voltage"].ValueTyped<string>();
            string highLevelImpedance =
                mediumProperties["OutputPin3.HighLevel.Impedance"].ValueTyped<string>();
            string highLevelVoltage =
                mediumProperties["OutputPin3.HighLevel.Voltage"].ValueTyped<string>();
            string dataInputImpedance =
                mediumProperties["OutputPin3.DataInput.Impedance"].ValueTyped<string>();
            string dataInputVoltage =
                mediumProperties["OutputPin3.DataInput.Voltage"].ValueTyped<string>();

            specification.PinType = pinType;
            specification.LowLevel.PullUpDownImpedance = ConvertToImpedanceEnum(lowLevelImpedance);
            specification.LowLevel.PullUpDownVoltage = ConvertToVoltageEnum(lowLevelVoltage);
            specification.HighLevel.PullUpDownImpedance = ConvertToImpedanceEnum(highLevelImpedance);
            specification.HighLevel.PullUpDownVoltage = ConvertToVoltageEnum(highLevelVoltage);
            specification.DataInput.PullUpDownImpedance = ConvertToImpedanceEnum(dataInputImpedance);
            specification.DataInput.PullUpDownVoltage = ConvertToVoltageEnum(dataInputVoltage);

            SetOutputPinSpecification(
                specification,
                out byte upDown,
                out byte lowSpec,
                out byte highSpec);

            if (!this.safeNativeMethods.SetOutput3Specification(lowSpec, highSpec, upDown))
            {
                throw this.CreateMediumServiceException(
                    "SetOutput3Specification() failed");
            }
        }

        /// <inheritdoc/>
        public void DoSetSynchComSpec(int DataPin, int ClockPin, bool TrigOnEdgeDown)
        {
            // The pin numbers are cast to byte; GetDataPin and GetClockPin produce the values 0
            // and 1 for them.
            if (!this.safeNativeMethods.SetSynchComSpec((byte)DataPin, (byte)ClockPin, TrigOnEdgeDown))
            {
                throw this.CreateMediumServiceException("SetSynchComSpec() failed");
            }
        }

        /// <inheritdoc/>
        public bool HiSpeedSupportedDevice()
        {
            bool IsHiSpeedDevice = false;
            // The native call fills the flag through ref; a failed call throws instead of
            // reporting a normal-speed device.
            if (!this.safeNativeMethods.GetDeviceType(ref IsHiSpeedDevice))
            {
                throw this.CreateMediumServiceException("GetDeviceType() failed");
            }

            return IsHiSpeedDevice;
        }

        /// <inheritdoc/>
        public void DoSetTimingSpec(int transmissionSpeed)
        {
            // Divides the half-bit time 1e9 / (2·rate) by 542.5 and truncates it with the ushort
            // cast: a rate of 1000 gives 921.66 and so 921.
            if (!this.safeNativeMethods.SetTimingSpec(
                (ushort)(1000000000 / (transmissionSpeed * 2 * 542.5))))
            {
                throw this.CreateMediumServiceException("SetTimingSpec() failed");
            }
        }

        /// <inheritdoc/>
        public void DoSetHighSpeedTimingSpec(int transmissionSpeed, bool legacyTiming)
        {
            // Uses the same formula with 13.89 as the divisor, but rounds up: a rate of 100000
            // gives 359.97 and so 360.
            if (!this.safeNativeMethods.SetHighSpeedTimingSpec(
                (ushort)Math.Ceiling(1000000000 / (transmissionSpeed * 2d * 13.89d)),
                legacyTiming))
            {
                throw this.CreateMediumServiceException("SetHighSpeedTimingSpec() failed");
            }
        }

        /// <inheritdoc/>
        public void DoAllocateOutputBuffer(ushort bufferSize)
        {
            if (!this.safeNativeMethods.AllocateOutputBuffer(bufferSize))
            {
                throw this.CreateMediumServiceException("AllocateOutputBuffer() failed");
            }
        }

        private void DoSetOutputDataLines(int lineData)
        {
            // The argument is the pin mask from GetOutputDataLines, cast to a byte.
            if (!this.safeNativeMethods.SetOutputDataLines((byte)lineData))
            {
                throw this.CreateMediumServiceException("SetOutputDataLines() failed");
            }
        }

        /// <inheritdoc/>
        public void DoSetComSettings(string comParameter, bool save)
        {
            // Uses the same "port,19200" string and 20-character builder as the SetupComPort scan.
            StringBuilder port = new(comParameter + ",19200", 20);
            if (!this.safeNativeMethods.SetComSettings(port, save))
            {
                throw this.CreateMediumServiceException("SetComSettings() failed");
            }
        }

        /// <inheritdoc/>
        public void DoSetEnableIO(bool enable)
        {
            if (!this.safeNativeMethods.SetEnableIO(enable))
            {
                throw this.CreateMediumServiceException("SetEnableIO() failed");
            }
        }


        /// <inheritdoc/>
        public bool TryDoSetEnableIO(bool enable)
        {
            // A variant of DoSetEnableIO that does not throw; failure shows only as false and no
            // error details are gathered.
            return this.safeNativeMethods.SetEnableIO(enable);
        }

        /// <inheritdoc/>
        public void DoStartDataOutput(int clockStartBit, int clockStopBit)
        {
            if (!this.safeNativeMethods.StartDataOutput((ushort)clockStartBit, (ushort)clockStopBit))
            {
                throw this.CreateMediumServiceException("StartDataOutput() failed");
            }
        }

        /// <inheritdoc/>
        public void DoStartDataInput(int repeatCount)
        {
            if (!this.safeNativeMethods.StartDataInput((ushort)repeatCount))
            {
                throw this.CreateMediumServiceException("StartDataInput() failed");
            }
        }
        /// <inheritdoc/>
        public void DoSetIICComSpec(int dataPin, int speed, int sendAck, int devAddr)
        {
            if (!this.safeNativeMethods.SetIICComSpec((byte)dataPin, (byte)speed, (byte)sendAck, (byte)devAddr))
            {
                throw this.CreateMediumServiceException("SetIICComSpec() failed");
            }
        }

        /// <inheritdoc/>
        public void DoSetIICTimeout(int timeout)
        {
            // Halves the timeout with integer division before the ushort cast: 100 gives 50 and
            // 101 also gives 50.
            if (!this.safeNativeMethods.SetInitialTimeout((ushort)(timeout / 2)))
            {
                throw this.CreateMediumServiceException("SetIICTimeout() failed");
            }
        }

        /// <inheritdoc/>
        public void DoGetInputData(ref BitStream bitStream)
        {
            // The native call fills bitStream in place through ref.
            if (!this.safeNativeMethods.GetInputData(ref bitStream))
            {
                throw this.CreateMediumServiceException("GetInputData() failed");
            }
        }

        /// <inheritdoc/>
        public void DoSetPort(string port)
        {
            // Only the exact text "0" selects channel 0; any other text, null included, selects
            // channel 1.
            var channel = (Channel)(port == "0" ? 0 : 1);
            if (!this.safeNativeMethods.SetSelectedHI(channel))
            {
                throw this.CreateMediumServiceException("SetSelectedHI() failed");
            }
        }

        /// <inheritdoc/>
        public int DoGetLastHiProError()
        {
            return this.safeNativeMethods.GetLastHiProError();
        }

        /// <inheritdoc/>
        public void DoGetSystemID(out string Name, out string MonVersion, out string Version, out string SerialNo, out string DLLVersion)
        {
            // Each field gets a builder with capacity 64 for the native call to fill. The out
            // values are assigned only after the call succeeds.
            StringBuilder sName = new(64);
            StringBuilder sMonVer = new(64);
            StringBuilder sVer = new(64);
            StringBuilder sSerialNo = new(64);
            StringBuilder sDLLVer = new(64);
            if (!this.safeNativeMethods.GetSystemID(sName, sMonVer, sVer, sSerialNo, sDLLVer))
            {
                throw this.CreateMediumServiceException("GetSystemID() failed");
            }

            Name = sName.ToString();
            MonVersion = sMonVer.ToString();
            Version = sVer.ToString();
            SerialNo = sSerialNo.ToString();
            DLLVersion = sDLLVer.ToString();
        }

        /// <inheritdoc/>
        [HandleProcessCorruptedStateExceptions]
        public void DoSetOutputBitStream(ref BitStream bitStream)
        {
            try
            {
                // A false result throws inside the try, so it too goes through HandleException and
                // is logged under the unmanaged-exception message before being thrown again.
                if (!this.safeNativeMethods.SetOutputBitStream(ref bitStream))
                {
                    throw this.CreateMediumServiceException("SetOutputBitStream() failed");
                }
            }
            catch (Exception exception)
            {
                this.HandleException(exception, "Unmanaged exception in SetOutputBitStream()");
            }
        }

        /// <inheritdoc/>
        [HandleProcessCorruptedStateExceptions]
        public void DoStartIICWrite(ushort ClockStartBit, ushort BlockSize, ref byte Status)
        {
            try
            {
                if (!this.safeNativeMethods.StartIICWrite(ClockStartBit, BlockSize, ref Status))
                {
                    // Status holds the byte the native call wrote. Enum.GetName returns null for a
                    // code not defined in HiProReadWriteStatusCode, which leaves the status blank
                    // in the message.
                    string hiproStatusCode =
                        Enum.GetName(typeof(HiProReadWriteStatusCode), (HiProReadWriteStatusCode)Status);
                    throw this.CreateMediumServiceException(
                        "StartIICWrite() failed. " +
                        $"Status: {hiproStatusCode}");
                }
            }
            catch (Exception exception)
            {
                this.HandleException(exception, "Unmanaged exception in StartIICWrite()");
            }
        }

        /// <inheritdoc/>
        [HandleProcessCorruptedStateExceptions]
        public void DoStartIICRead(ushort BlockSize, ref byte Status)
        {
            // Logged at Info level on every read, before the native call.
            this.logger?.Info($"Block size {BlockSize}");
            try
            {
                if (!this.safeNativeMethods.StartIICRead(BlockSize, ref Status))
                {
                    string hiproStatusCode =
                        Enum.GetName(typeof(HiProReadWriteStatusCode), (HiProReadWriteStatusCode)Status);
                    throw this.CreateMediumServiceException($"StartIICRead() failed, " +
                        $"BlockSize: {BlockSize}, " +
                        $"Status: {hiproStatusCode}");
                }
            }
            catch (Exception exception)
            {
                this.HandleException(exception, "Unmanaged exception in StartIICRead()");
            }
        }

        /// <inheritdoc/>
        public bool DoLockCOMPort()
        {
            // Returns the native result without throwing; LockCOMPort turns a false result into an
            // exception.
            return this.safeNativeMethods.LockComPort();
        }

        /// <inheritdoc/>
        public bool DoUnLockCOMPort()
        {
            return this.safeNativeMethods.UnLockComPort();
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc/>
        protected virtual void Dispose(bool disposing)
        {
            // Only the managed path releases anything; a call with false does nothing.
            if (disposing)
            {
                this.safeNativeMethods?.Dispose();
                this.messageHandleProvider?.Dispose();
            }
        }

        /// <inheritdoc/>
        public void DoSetOutputDataLines(IReadOnlyDictionary<string, MediumProperty> mediumProperties)
        {
            string pin3Type = mediumProperties["OutputPin3.Type"].ValueTyped<string>();
            string pin4Type = mediumProperties["OutputPin4.Type"].ValueTyped<string>();
            // Combines the two pin types into the line mask before sending it.
            int outputDataLines = GetOutputDataLines(pin3Type, pin4Type);

            this.DoSetOutputDataLines(outputDataLines);
        }

        /// <summary>
        /// Sets bit value 2 for pin 3 and bit value 4 for pin 4 when that pin's type is Clock or
        /// Data. For example, pin 3 Clock and pin 4 Data give 0b110, which is 6; pin 3 Data alone
        /// gives 2; and neither gives 0.
        /// </summary>
        private static int GetOutputDataLines(string pin3, string pin4)
        {
            int outputDataLines = 0;

            if (pin3 == "Clock" || pin3 == "Data")
            {
                outputDataLines |= 0b010;
            }

            if (pin4 == "Clock" || pin4 == "Data")
            {
                outputDataLines |= 0b100;
            }

            return outputDataLines;
        }
    }
}
