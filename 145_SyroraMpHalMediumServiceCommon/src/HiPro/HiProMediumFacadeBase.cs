/*
 * Drives a HiPro device through a wrapper: it logs in and configures the device, moves bytes over
 * IIC in chunks, detects attached devices and checks driver and firmware versions. Device calls
 * run through the single-thread executer; logins, logouts, transfers and port changes also run
 * inside a port lock from the lock factory, which the using block releases afterwards. OpenMedium
 * sets the IIC settings and the open flag that the transfer methods rely on, so it must succeed
 * before SendReceiveAsync or ReadIdentificationAsync. Failed opening, port switching or transfers
 * end the session with a logout and clear the open flag. Transfers and close are wrapped in
 * Task.Run, while opening, detection and property updates block the caller.
 */
using Syrora.MpHal.LoggingInterface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common.HiPro
{
   internal abstract class HiproMediumFacadeBase : IHiproMediumFacade, IDisposable
   {

      /// <summary>
      /// Private field ISingleThreadExecuter
      /// </summary>
      private ISingleThreadExecuter singleThreadExecuter;

      /// <summary>
      /// Private field ILogger
      /// </summary>
      private readonly ILogger logger = null!;

      /// <summary>
      /// Private field SemaphoreSlim
      /// </summary>
      private readonly SemaphoreSlim detectionLock = new SemaphoreSlim(1);

      /// <summary>
      /// Private field byte
      /// </summary>
      private byte dataPin;

      /// <summary>
      /// Private field byte
      /// </summary>
      private byte outPutSelect;

      /// <summary>
      /// Private field ushort
      /// </summary>
      private ushort repeatCount;

      /// <summary>
      /// Private field byte
      /// </summary>
      private byte clockDivider;


      /// <summary>
      /// Private field bool
      /// </summary>
      private bool isOpen;

      /// <summary>
      /// Private field string
      /// </summary>
      private string? activePort;

      /// <summary>
      /// Private field bool
      /// </summary>
      private bool disposed;

      /// <summary>
      /// Private field IHiproWrapper
      /// </summary>
      private readonly IHiproWrapper hiproWrapper;

      /// <summary>
      /// Private field ILockCOMPortFactory
      /// </summary>
      private readonly ILockCOMPortFactory lockComPortFactory;

      /// <summary>
      /// Private field IPortsProvider
      /// </summary>
      private readonly IPortsProvider portsProvider;

      /// <summary>
      /// Private field IHiProVersionInfo
      /// </summary>
      private readonly IHiProVersionInfo hiProVersionInfo;

      /// <summary>
      /// Initializes a new instance of the <see cref="HiproMediumFacadeBase"/> class.
      /// </summary>
      /// <param name="singleThreadExecuterFactory">The single thread executer factory.</param>
      /// <param name="hiproWrapper">The hipro wrapper.</param>
      /// <param name="lockCOMPortFactory">The lock COM port factory.</param>
      /// <param name="portsProvider">The ports provider.</param>
      /// <param name="hiProVersionInfo">The HiPro version info.</param>
      /// <param name="loggerProvider">The logger provider.</param>
      internal HiproMediumFacadeBase(ISingleThreadExecuterFactory singleThreadExecuterFactory, IHiproWrapper hiproWrapper, ILockCOMPortFactory lockCOMPortFactory, IPortsProvider portsProvider, IHiProVersionInfo hiProVersionInfo, ILoggerProvider loggerProvider)
      {

         this.singleThreadExecuter = singleThreadExecuterFactory.GetOrCreate();
         this.hiproWrapper = hiproWrapper;
         this.lockComPortFactory = lockCOMPortFactory;
         this.portsProvider = portsProvider;
         this.hiProVersionInfo = hiProVersionInfo;
         // When no logger provider is given the logger stays null, which is why every logging call
         // below uses the null-conditional operator.
         this.logger = loggerProvider?.GetLogger(this.GetType().ToString())!;
      }

      /// <inheritdoc/>
      public void OpenMedium(IReadOnlyDictionary<string, MediumProperty> mediumProperties)
      {
         // RequiredConnectionType is read without a presence check; the controller adds it before
         // opening.
         var connectionType = mediumProperties["RequiredConnectionType"].ValueTyped<ConnectionTypes>();

         //get serial number if possible to handle HiPro IIC under 1.0.1
         var deviceId = string.Empty;
         // DeviceId is optional; when it is absent, the empty string is passed to DoLogin.
         if (mediumProperties.ContainsKey("DeviceId"))
         {
            deviceId = mediumProperties["DeviceId"].ValueTyped<string>();
         }

         // Login and all setup run through the executer inside one port lock, and the lock is
         // released when the using block ends, whether setup succeeds or throws.
         this.singleThreadExecuter.Invoke(() =>
         {
            using (this.lockComPortFactory.Create(this.hiproWrapper, this.portsProvider))
            {
               this.isOpen = this.hiproWrapper.DoLogin(CancellationToken.None, connectionType, deviceId);
               if (!this.isOpen)
               {
                  // The flag is already false here, so a failed login needs no logout.
                  throw new MediumException(ErrorId.HiProOpenOperationFailed, false, "Unable to login on any HiPro device.");
               }

               try
               {
                  // Check HiPro driver and firmware dated are withing required range, if not abort.
                  this.CheckMediumVersion(this.hiproWrapper.LoginHandler.MediumVersionInfo);
                  // The version check runs before any configuration, so an out-of-date device is
                  // logged out before its voltages or IIC settings are set.
                  this.InitializeGeneralProperties(mediumProperties);
                  this.InitializeIIC(mediumProperties, connectionType);
               }
               catch (MediumException)
               {
                  // Any MediumException from the version check or setup logs out again. The open
                  // flag is cleared even if the logout itself throws, and the original exception
                  // is rethrown.
                  try
                  {
                     this.hiproWrapper.DoLogout();
                  }
                  finally
                  {
                     this.isOpen = false;
                  }

                  throw;
               }
            }
         });
      }

      /// <inheritdoc/>
      private void InitializeGeneralProperties(IReadOnlyDictionary<string, MediumProperty> mediumProperties)
      {
         // Each property key here is read without a presence check, so every one must be in the
         // dictionary.
         this.hiproWrapper.DoSetOutputVoltage(mediumProperties["OutputVoltage"].ValueTyped<double>());
         this.hiproWrapper.DoSetEnable50MilliampBattery(mediumProperties["Enable50MilliampBattery"].ValueTyped<bool>());
         this.hiproWrapper.DoSetProgrammingVoltage(mediumProperties["ProgrammingVoltage"].ValueTyped<double>());
         this.hiproWrapper.DoSetInputThresholdVoltage(mediumProperties["InputThresholdVoltage"].ValueTyped<double>());
         this.hiproWrapper.DoSetOutput4Specification(mediumProperties);
         this.hiproWrapper.DoSetOutput3Specification(mediumProperties);
         this.hiproWrapper.DoSetOutputDataLines(mediumProperties);
      }

      /// <inheritdoc/>
      private void InitializeIIC(IReadOnlyDictionary<string, MediumProperty> mediumProperties, ConnectionTypes connectionType)
      {
         // The data pin also serves as the output select, and repeat count 1 and clock divider 0
         // are fixed. All four stay in fields and are copied into every BitStream that SendMessage
         // and ReceiveMessage build.
         this.dataPin = this.hiproWrapper.GetDataPin(mediumProperties);
         this.outPutSelect = this.dataPin;
         this.repeatCount = 1;
         this.clockDivider = 0;

         this.hiproWrapper.DoSetIICComSpec(this.dataPin, 0, 0, (byte)128);
         this.hiproWrapper.DoSetIICTimeout(mediumProperties["I2CTimeout"].ValueTyped<int>());

         // Check if High Speed is supported and override programming speed and buffers
         if (this.hiproWrapper.HiSpeedSupportedDevice())
         {
            // A high-speed device accepts no request carrying the USB or ComPort flag; the
            // mismatch throws, and OpenMedium turns that into a logout.
            if (connectionType.HasFlag(ConnectionTypes.USB) || connectionType.HasFlag(ConnectionTypes.ComPort))
            {
               throw new MediumException(string.Format(CultureInfo.InvariantCulture, "Reqested type was:'{0}', but the driver connects to the '{1}' type.", connectionType, ConnectionTypes.HighSpeedUSB));
            }
            
            this.hiproWrapper.DoSetHighSpeedTimingSpec(mediumProperties["ProgrammingSpeed"].ValueTyped<int>(), false);
            // bool.Parse("true") is true, so the factor is always 8: a MaximumTxPacketSize of 254
            // allocates a 2032-byte output buffer.
            var bufferSize = mediumProperties["MaximumTxPacketSize"].ValueTyped<int>() * (bool.Parse("true") ? 8 : 1);
            this.hiproWrapper.DoAllocateOutputBuffer((ushort)bufferSize);
         }
         else if (!connectionType.HasFlag(ConnectionTypes.HighSpeedUSB))
         {
            // On a device without high speed, the property values are overwritten in place with
            // speed 19200 and 400-byte packets; 400 is the same chunk size SendMessage uses. The
            // caller's property objects change as well.
            mediumProperties["ProgrammingSpeed"].Value = 19200;
            mediumProperties["MaximumTxPacketSize"].Value = 400;
            mediumProperties["MaximumRxPacketSize"].Value = 400;
         }
         else
         {
            // HighSpeedUSB was requested but the device does not support high speed.
            throw new MediumException(string.Format(CultureInfo.InvariantCulture, "Reqested type was:'{0}', but the driver could not connect to it.", ConnectionTypes.HighSpeedUSB));
         }
      }

      /// <inheritdoc/>
      public Task CloseMediumAsync()
      {
        // Task.Run keeps the blocking executer call off the caller's thread.
        return Task.Run(() =>
        {
          // The null-conditional call makes close do nothing after Dispose has cleared the
          // executer.
          this.singleThreadExecuter?.Invoke(() =>
          {
            try
              {
                if (this.isOpen)
                  {
                  using (this.lockComPortFactory.Create(this.hiproWrapper, this.portsProvider))
                    {
                    this.hiproWrapper.DoLogout();
                  }
                }
              }
              catch (MediumException)
              {
                // If logout throws a MediumException, one more logout is tried under a fresh lock
                // before rethrowing; finally clears the open flag in every case.
                using (this.lockComPortFactory.Create(this.hiproWrapper, this.portsProvider))
                {
                  this.hiproWrapper.DoLogout();
                }
                throw;
              }
              finally
              {
                this.isOpen = false;
              }
          });
          // The result is the open flag, normally false by now, but callers only see a plain Task.
          return this.IsOpen;
        });
      }

      /// <inheritdoc/>
      public bool IsOpen => this.isOpen;

      /// <inheritdoc/>
      public bool SupportsHighSpeed
      {
         get
         {
            // Asks the device through the executer on every read; the answer is not cached.
            return this.singleThreadExecuter.Invoke(() => { return this.hiproWrapper.HiSpeedSupportedDevice(); });
         }
      }

      /// <inheritdoc/>
      public void MediumNeedsInitialization()
      {
         // Only the flag is cleared; the device is not logged out here.
         this.isOpen = false;
      }

      /// <inheritdoc/>
      public void UpdateMediumProperties(IReadOnlyDictionary<string, MediumProperty> currentProperties, params MediumProperty[] newProperties)
      {
         // SingleOrDefault throws if the new set names ProgrammingSpeed twice; nothing happens
         // when either the new or the current set lacks the property.
         var newSpeedProp = newProperties.SingleOrDefault(mp => mp.Name == "ProgrammingSpeed");
         MediumProperty currentSpeedProp;
         if (newSpeedProp != null && currentProperties.TryGetValue("ProgrammingSpeed", out currentSpeedProp))
         {
            var newSpeed = newSpeedProp.ValueTyped<int>();
            var currentSpeed = currentSpeedProp.ValueTyped<int>();

            // Timing is reprogrammed only when the speed really changes, and only on a high-speed
            // device.
            if (currentSpeed != newSpeed)
            {
               this.singleThreadExecuter.Invoke(() =>
               {
                  if (this.hiproWrapper.HiSpeedSupportedDevice())
                  {
                     this.hiproWrapper.DoSetHighSpeedTimingSpec(newSpeed, false);
                  }
               });
            }
         }

         var newMaxTxProp = newProperties.SingleOrDefault(mp => mp.Name == "MaximumTxPacketSize");
         MediumProperty currentMaxTxProp;
         if (newMaxTxProp != null && currentProperties.TryGetValue("MaximumTxPacketSize", out currentMaxTxProp))
         {
            // Buffer sizes are compared after the ×8 scaling: a current value of 400 and a new one
            // of 254 give 3200 and 2032, so the buffer is reallocated to 2032 bytes.
            var newBufferSize = (ushort)(newMaxTxProp.ValueTyped<int>() * (bool.Parse("true") ? 8 : 1));
            var currentBufferSize = (ushort)(currentMaxTxProp.ValueTyped<int>() * (bool.Parse("true") ? 8 : 1));

            if (currentBufferSize != newBufferSize)
            {
               this.singleThreadExecuter.Invoke(() =>
               {
                  if (this.hiproWrapper.HiSpeedSupportedDevice())
                  {
                     this.hiproWrapper.DoAllocateOutputBuffer(newBufferSize);
                  }
               });
            }
         }
      }

      /// <inheritdoc/>
      public Task<byte[]> SendReceiveAsync(string port, byte[] writeData, int readSize)
      {
         return Task.Run(() =>
         {
            return this.singleThreadExecuter.Invoke(() =>
            {
               // The port switch happens before the transfer lock is taken, because SetPort takes
               // its own lock.
               if (port != this.activePort)
               {
                  this.SetPort(port);
               }

               using (this.lockComPortFactory.Create(this.hiproWrapper, this.portsProvider))
               {
                  try
                  {
                    // Function sends writeData first, then reads readSize bytes.
                    return this.Execute(Operation.Function, writeData, readSize);
                  }
                  catch (Exception ex) when (!(ex is MediumException))
                  {
                     try
                     {
                        this.hiproWrapper.DoLogout();
                     }
                     finally
                     {
                        this.isOpen = false;
                     }

                     throw;
                  }
               }
            });
         });
      }

      /// <inheritdoc/>
      public Task<byte[]> ReadIdentificationAsync(string port, int readSize)
      {
         return Task.Run(() =>
         {
            return this.singleThreadExecuter.Invoke(() =>
            {
               if (port != this.activePort)
               {
                  this.SetPort(port);
               }


               using (this.lockComPortFactory.Create(this.hiproWrapper, this.portsProvider))
               {
                  try
                  {
                     // Identification skips the send step and only reads readSize bytes, so the
                     // null write data is never used.
                     return this.Execute(Operation.Identification, null, readSize);
                  }
                  catch (Exception ex) when (!(ex is MediumException))
                  {
                     try
                     {
                        this.hiproWrapper.DoLogout();
                     }
                     finally
                     {
                        this.isOpen = false;
                     }

                     throw;
                  }
               }
            });
         });
      }



      /// <inheritdoc/>
      public ICollection<IDictionary<string, string>> DetectProgrammingDevice(IReadOnlyDictionary<string, MediumProperty> mediumProperties, CancellationToken cancellationToken)
      {
         // The wait is outside the try, so a cancellation throws OperationCanceledException before
         // the semaphore is held, and no Release follows.
         this.detectionLock.Wait(cancellationToken);

         try
         {
            return this.singleThreadExecuter.Invoke<ICollection<IDictionary<string, string>>>(() =>
            {
               var mediumVersionInfo = new Collection<IDictionary<string, string>>();

               try
               {
                  IDictionary<string, string> driverVersionInfo;

                  // With EnsureDeviceReady set, the USB port is polled for up to about five
                  // seconds; detection continues whether or not the wait succeeds.
                  if (mediumProperties.TryGetValue("EnsureDeviceReady", out MediumProperty ensureDeviceReadyProperty)
                      && ensureDeviceReadyProperty.ValueTyped<bool>())
                  {
                     this.WaitForHiproUsb(cancellationToken, this.logger);
                  }

                  // An open session's version info is reused without a second login.
                  if (this.IsOpen)
                  {
                     driverVersionInfo = this.hiproWrapper.LoginHandler.MediumVersionInfo;
                  }
                  else
                  {
                     using (this.lockComPortFactory.Create(this.hiproWrapper, this.portsProvider))
                     {
                        var loggedIn = false;

                        try
                        {
                           // A temporary login with no connection type and no device id; if it
                           // fails, an empty collection is returned.
                           if (!(loggedIn = this.hiproWrapper.DoLogin(cancellationToken, ConnectionTypes.NotSpecified, string.Empty)))
                           {
                              return mediumVersionInfo;
                           }

                           driverVersionInfo = this.hiproWrapper.LoginHandler.MediumVersionInfo;
                        }
                        finally
                        {
                           // Logs out only when this call logged in, also when reading the version
                           // info throws.
                           if (loggedIn)
                           {
                              this.hiproWrapper.DoLogout();
                           }
                        }
                     }
                  }

                  // Defaults fill in only missing keys, so values reported by the driver win; the
                  // dictionary from the login handler is changed in place.
                  if (!driverVersionInfo.ContainsKey("SupportsWireless"))
                  {
                     driverVersionInfo.Add("SupportsWireless", bool.FalseString);
                  }

                  if (!driverVersionInfo.ContainsKey("SupportsWired"))
                  {
                     driverVersionInfo.Add("SupportsWired", bool.TrueString);
                  }

                  if (!driverVersionInfo.ContainsKey("ProgrammingMediumType"))
                  {
                     driverVersionInfo.Add("ProgrammingMediumType", "Hipro");
                  }

                  if (!driverVersionInfo.ContainsKey("MaximumPackageSize"))
                  {
                     driverVersionInfo.Add("MaximumPackageSize", "254");
                  }

                  mediumVersionInfo.Add(driverVersionInfo);
               }
               catch (MediumException exception)
               {
                  // A MediumException, for example from login, is only logged at debug level and
                  // yields an empty collection; other exceptions propagate to the caller.
                  this.logger?.Debug("Hipro not found! Application does nothing to handle this!", 401, nameof(this.DetectProgrammingDevice));
                  this.logger?.Debug(() => { return "ErrorMessage returned: " + exception.Message; }, 402, nameof(this.DetectProgrammingDevice));
               }

               return mediumVersionInfo;
            });
         }
         finally
         {
            this.detectionLock.Release();
         }

      }

      /// <inheritdoc/>
      public IDictionary<string, string> GetVersion()
      {
         // Returns the login handler's version info as it stands, without logging in.
         return this.singleThreadExecuter.Invoke<IDictionary<string, string>>(() => this.hiproWrapper.LoginHandler.MediumVersionInfo);
      }

      /// <summary>
      /// Checks the medium version.
      /// </summary>
      /// <param name="mediumVersionInfo">The medium version info.</param>
      /// <exception cref="MediumException">
      /// HiProDriverVersionTooOld; Actual dll version is too old.
      /// or
      /// HiProFirmwareVersionTooOld; Actual firmware version is too old (current version = {mediumVersionInfo["FirmwareVersion"]}, minimum version = {this.hiProVersionInfo.FirmwareVersion}).
      /// or
      /// HiProFaultyVersionInfo; Hipro driver and firmware is out-of-date.{Environment.NewLine}{ex.Message}.
      /// </exception>
      private void CheckMediumVersion(IDictionary<string, string> mediumVersionInfo)
      {
         // Same part-by-part rule as the controller's check: minimum "3.2" against actual "3.10.1"
         // gives 3=3, then 2<10, break, pass, while actual "3.1" fails on the second part.
         try
         {
            var driverVersion = mediumVersionInfo["DllVersion"].Split(new char[] { '.', ',' }, 3);
            var minimalDriverVersion = this.hiProVersionInfo.DllVersion.Split(new char[] { '.', ',' }, 3);

            if (minimalDriverVersion.Length > driverVersion.Length)
            {
               throw new ArgumentException("Expected dll version has more elements than actual dll version.");
            }
            else
            {
               for (var i = 0; i < minimalDriverVersion.Length; i++)
               {
                  if (Convert.ToInt32(minimalDriverVersion[i], CultureInfo.InvariantCulture) > Convert.ToInt32(driverVersion[i], CultureInfo.InvariantCulture))
                  {
                     throw new MediumException(ErrorId.HiProDriverVersionTooOld, false, "Actual dll version is too old.");
                  }

                  if (Convert.ToInt32(minimalDriverVersion[i], CultureInfo.InvariantCulture) < Convert.ToInt32(driverVersion[i], CultureInfo.InvariantCulture))
                  {
                     break;
                  }
               }
            }

            var firmwareVersion = mediumVersionInfo["FirmwareVersion"].Split(new char[] { '.', ',' }, 3);
            var minimalFirmwareVersion = this.hiProVersionInfo.FirmwareVersion.Split(new char[] { '.', ',' }, 3);

            if (minimalFirmwareVersion.Length > firmwareVersion.Length)
            {
               throw new ArgumentException("Expected firmware version has more elements than actual firmware version.");
            }
            else
            {
               for (var i = 0; i < minimalFirmwareVersion.Length; i++)
               {
                  if (Convert.ToInt32(minimalFirmwareVersion[i], CultureInfo.InvariantCulture) > Convert.ToInt32(firmwareVersion[i], CultureInfo.InvariantCulture))
                  {
                     throw new MediumException(ErrorId.HiProFirmwareVersionTooOld, false, string.Format(CultureInfo.InvariantCulture, "Actual firmware version is too old (current version = {0}, minimum version = {1}).", mediumVersionInfo["FirmwareVersion"], this.hiProVersionInfo.FirmwareVersion));
                  }

                  if (Convert.ToInt32(minimalFirmwareVersion[i], CultureInfo.InvariantCulture) < Convert.ToInt32(firmwareVersion[i], CultureInfo.InvariantCulture))
                  {
                     break;
                  }
               }
            }
         }
         catch (Exception ex)
         {
            // Every failure inside, the too-old MediumExceptions included, reaches callers as
            // HiProFaultyVersionInfo with the original as inner exception.
            throw new MediumException(ErrorId.HiProFaultyVersionInfo, false, "HiPro driver and firmware is out-of-date." + Environment.NewLine + ex.Message, ex);
         }
      }

      /// <summary>
      /// Checks the port.
      /// </summary>
      /// <param name="port">The port or device name.</param>
      /// <exception cref="MediumException">PortNotFound; Port is not available:' + port.</exception>
      private void SetPort(string port)
      {
         using (this.lockComPortFactory.Create(this.hiproWrapper, this.portsProvider))
         {
            try
            {
               this.hiproWrapper.DoSetPort(port);
               // The active port is recorded only after DoSetPort succeeds, so a failed switch is
               // retried on the next transfer.
               this.activePort = port;
            }
            catch (MediumException)
            {
               // A failed port switch ends the session: it logs out, clears the flag even if the
               // logout throws, and rethrows.
               try
               {
                  this.hiproWrapper.DoLogout();
               }
               finally
               {
                  this.isOpen = false;
               }

               throw;
            }
         }
      }

      /// <summary>
      /// Executes the medium transfer.
      /// </summary>
      /// <param name="operation">The operation.</param>
      /// <param name="writeData">The write data.</param>
      /// <param name="expectedBytesReceived">The expected bytes received.</param>
      /// <returns>
      /// Returns a Bytearray
      /// </returns>
      private byte[] Execute(Operation operation, byte[]? writeData, int expectedBytesReceived)
      {
         // Function and RawSend send; Identification and RawReceive skip the send. Everything
         // except RawSend then receives.
         if (Operation.RawReceive != operation && Operation.Identification != operation)
         {
            this.SendMessage(writeData);
         }

         if (Operation.RawSend != operation)
         {
            return this.ReceiveMessage(expectedBytesReceived);
         }

         // Only RawSend gets here, and it returns no data.
         return null;
      }

      /// <summary>
      /// Receives the message.
      /// </summary>
      /// <param name="expectedBytesReceived">The expected bytes received.</param>
      /// <returns>
      /// Returns ByteArray
      /// </returns>
      /// <exception cref="MediumException">ReceiveTimedOut; Time out (Waiting for SCL).
      /// or
      /// ReceiveTimedOut; No Ack. bit.
      /// </exception>
      private byte[] ReceiveMessage(int expectedBytesReceived)
      {
         // A zero size returns an empty array without touching the device; a negative size throws
         // OverflowException when the array is created.
         byte[] result = new byte[expectedBytesReceived];

         if (0 < expectedBytesReceived)
         {
            // Operation
            try
            {
               this.hiproWrapper.DoSetEnableIO(true);
               byte status = default(byte);

               // The driver fills status by reference; status is checked only after the data has
               // been copied out.
               this.hiproWrapper.DoStartIICRead((ushort)expectedBytesReceived, ref status);
               // The unmanaged data block is sized to the expected byte count, and the BitStream
               // is disposed in the finally below whether or not reading succeeds.
               var inputBitStream = new BitStream
               {
                  OutPutSelect = this.outPutSelect,
                  ClockStartBit = 0,
                  RepeatCount = this.repeatCount,
                  ClockDivider = this.clockDivider,
                  BlockSize = BitConverter.GetBytes(8)[0],
                  DataBlock = System.Runtime.InteropServices.Marshal.AllocHGlobal(expectedBytesReceived)
               };

               try
               {
                  this.hiproWrapper.DoGetInputData(ref inputBitStream);
                  System.Runtime.InteropServices.Marshal.Copy(inputBitStream.DataBlock, result, 0, expectedBytesReceived);
               }
               finally
               {
                  inputBitStream.Dispose();
               }

               // On success the status is checked before IO is disabled; a bad status jumps to the
               // catch, which disables IO instead.
               this.CheckStatus(status);
               this.hiproWrapper.DoSetEnableIO(false);
            }
            catch (Exception)
            {
               // Any failure disables IO through the Try variant before rethrowing.
               this.hiproWrapper.TryDoSetEnableIO(false);
               throw;
            }
         }

         return result;
      }

      /// <summary>
      /// Sends the message.
      /// </summary>
      /// <param name="writeData">The write Bytearray.</param>
      /// <exception cref="MediumException">ReceiveTimedOut; Time out (Waiting for SCL).
      /// or
      /// ReceiveTimedOut; Data mismatch (Data write verification).
      /// </exception>
      private void SendMessage(byte[] writeData)
      {
         byte status = default(byte);
         // Length is read before the try, so a null writeData throws before IO is enabled.
         int length = writeData.Length;

         try
         {
            this.hiproWrapper.DoSetEnableIO(true);
            int tempLength;
            for (int i = 0; i < length; i += tempLength)
            {
               // Data goes out in chunks of at most 400 bytes, with bit offsets. For 1000 bytes:
               // 400 at bit 0, 400 at bit 3200, then 200 at bit 6400 with BlockSize 1600.
               tempLength = Math.Min(400, length - i);
               var outputBitStream = new BitStream
               {
                  OutPutSelect = this.outPutSelect,
                  ClockStartBit = (ushort)(i * 8),
                  RepeatCount = this.repeatCount,
                  ClockDivider = this.clockDivider,
                  BlockSize = (ushort)(tempLength * 8),
                  DataBlock = System.Runtime.InteropServices.Marshal.AllocHGlobal(tempLength)
               };

               try
               {
                  System.Runtime.InteropServices.Marshal.Copy(writeData, i, outputBitStream.DataBlock, tempLength);

                  this.hiproWrapper.DoSetOutputBitStream(ref outputBitStream);
               }
               finally
               {
                  outputBitStream.Dispose();
               }
            }

            // The write of the whole length starts only after every chunk has been loaded.
            this.hiproWrapper.DoStartIICWrite(0, (ushort)(length), ref status);
            this.CheckStatus(status);
            this.hiproWrapper.DoSetEnableIO(false);
         }
         catch (Exception)
         {
            this.hiproWrapper.TryDoSetEnableIO(false);
            throw;
         }
      }

      /// <summary>
      /// Checks the Status.
      /// </summary>
      /// <param name="status">The Status.</param>
      /// <exception cref="MediumException">
      /// ReceiveTimedOut; Time out (Waiting for SCL)
      /// or
      /// ReceiveTimedOut; Ack. bit not received
      /// or
      /// InvalidOperationException; Unknown error.
      /// </exception>
      private void CheckStatus(byte status)
      {
         // Status 0 means success and returns without throwing.
         if (0 < status)
         {
            switch (status)
            {
               case 1:
                  throw new MediumException(ErrorId.HiProReceiveTimeOut, false, "Time out (Waiting for SCL)");
               case 2:
                  throw new MediumException(ErrorId.HiProReceiveTimeOut, false, "Data mismatch (Data write verification)");
               case 3:
                  throw new MediumException(ErrorId.HiProCommunicationFailed, false, "Ack. bit not received");

               default:
                  // Unknown codes throw InvalidOperationException, not MediumException, so
                  // SendReceiveAsync and ReadIdentificationAsync treat them as non-medium errors
                  // and log out.
                  throw new InvalidOperationException("Unknown error");
            }
         }
      }

      /// <summary>
      /// Poll for a Hipro device to be available
      /// </summary>
      /// <param name="cancellationToken">Cancellation token</param>
      /// <param name="logger">Logger</param>
      /// <returns>Returns true if available otherwise false.</returns>
      private bool WaitForHiproUsb(CancellationToken cancellationToken, ILogger logger)
      {
         var attempts = 0;

         // Makes up to eleven SetupUsbPort calls with ten 500 ms waits between them, about five
         // seconds in all, before returning false.
         while (!this.hiproWrapper.SetupUsbPort(true, true, true))
         {
            if (attempts == 10)
            {
               return false;
            }

            logger?.Debug(() => { return "Hipro not yet available. Retry in 500 ms"; }, 690, nameof(this.WaitForHiproUsb));

            try
            {
               // If the token is cancelled, Wait throws OperationCanceledException; any
               // AggregateException is flattened and rethrown.
               Task.Delay(500, cancellationToken).Wait(cancellationToken);
            }
            catch (AggregateException ex)
            {
               throw ex.Flatten();
            }

            attempts++;
         }

         return true;
      }

      /// <inheritdoc/>
      private void Dispose(bool disposing)
      {
         // Repeated Dispose calls return early.
         if (this.disposed)
         {
            return;
         }

         if (disposing)
         {
            this.disposed = true;
            this.detectionLock?.Dispose();
            this.singleThreadExecuter?.Dispose();
            // With the executer cleared, CloseMediumAsync does nothing after disposal.
            this.singleThreadExecuter = null;
            this.isOpen = false;
         }
      }

      /// <inheritdoc/>
      public void Dispose()
      {
         this.Dispose(true);
         GC.SuppressFinalize(this);
      }
   }
}
