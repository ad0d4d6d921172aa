/*
 * Connects to a HI-PRO device through the wrapper and records the device's identity. Login tries
 * USB first and rejects a connection whose kind clashes with the requested ConnectionTypes.
 * Otherwise it switches to serial mode and, if the direct native login fails, falls back to a COM
 * port scan. On success it fills MediumVersionInfo from the device's system id, and logout resets
 * the interface, logs out and clears that dictionary.
 */
using Syrora.MpHal.LoggingInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Syrora.MpHal.MediumService.Common.HiPro
{
    internal class LoginHandler : ILoginHandler
    {
        private readonly IHiproWrapper hiproWrapper;
        private readonly IMessageHandleProvider messageHandleProvider;

        /// <summary>
        /// Null until a Login succeeds, and set back to null by a successful logout.
        /// </summary>
        public IDictionary<string, string> MediumVersionInfo { get; private set; }
        public IntPtr MessageHandle => this.messageHandleProvider.MessageHandle;

        public LoginHandler(IHiproWrapper hiproWrapper, IMessageHandleProvider messageHandleProvider)
        {
            this.hiproWrapper = hiproWrapper;
            this.messageHandleProvider = messageHandleProvider;
        }

        /// <summary>
        /// Always returns false; a failed native logout throws instead of returning.
        /// </summary>
        public bool DoForcedLogout()
        {
            this.Logout();
            return false;
        }

        private void SetMediumVersionInfo(bool usb)
        {
            this.hiproWrapper.DoGetSystemID(
                out string Name,
                out string MonVersion,
                out string Version,
                out string SerialNo,
                out string DLLVersion);
            this.MediumVersionInfo = new Dictionary<string, string>();
            this.MediumVersionInfo.Add("DllVersion", DLLVersion);
            this.MediumVersionInfo.Add("FirmwareVersion", Version);
            // A five-character serial gets a " *" prefix, so "12345" becomes " *12345"; serials of
            // any other length are left unchanged.
            this.MediumVersionInfo.Add("SerialNo", SerialNo.Length == 5 ? " *" + SerialNo : SerialNo);
            this.MediumVersionInfo.Add("Name", Name);
            this.MediumVersionInfo.Add("USB", usb.ToString());
            this.MediumVersionInfo.Add("HighSpeed", this.hiproWrapper.HiSpeedSupportedDevice().ToString());
            this.MediumVersionInfo.Add("HiproId", this.GetHiproId(this.hiproWrapper.HiSpeedSupportedDevice(), Name));
        }

        private string GetHiproId(bool supportsHighSpeed, string name)
        {
            // Only a name containing HI-PRO VER 02 is split further by high-speed support; any
            // other name gives Hipro.
            if (name.Contains("HI-PRO VER 02"))
            {
                if (supportsHighSpeed)
                {
                    return "Hipro2";
                }

                return "HiproUSB";
            }

            return "Hipro";
        }

        public bool Login(CancellationToken cancellationToken, ConnectionTypes requiredConnectionType, string deviceId)
        {
            bool isUSBConnection = true;
            var openedHandles = Array.Empty<nint>();
            try
            {
                isUSBConnection = this.hiproWrapper.SetupUsbPort(true, true, true);

                if (isUSBConnection)
                {
                    // A USB connection when ComPort is requested throws a MediumException, which
                    // the catch filter below lets through to the caller.
                    if (requiredConnectionType.HasFlag(ConnectionTypes.ComPort))
                    {
                        throw new MediumException($"Requested type was:'{requiredConnectionType}', but the driver connected to the '{ConnectionTypes.USB}' type.");
                    }

                    // An eight-character device id opens every other closed FTDI device for the
                    // duration of the login; the finally block closes them again whatever the
                    // outcome.
                    if (deviceId?.Length == 8)
                    {
                        openedHandles = this.hiproWrapper.OpenClosedFtdiDevicesExceptSelected(deviceId).ToArray();
                    }
                }
                else
                {
                    if (requiredConnectionType.HasFlag(ConnectionTypes.HighSpeedUSB) ||
                        requiredConnectionType.HasFlag(ConnectionTypes.USB))
                    {
                        throw new MediumException($"Requested type was:'{requiredConnectionType}', but the driver connected to the '{ConnectionTypes.ComPort}' type.");
                    }

                    // Serial mode is saved before the direct native login is tried.
                    this.hiproWrapper.SetupUsbPort(false, true, false);
                }

                if (this.hiproWrapper.SafeNativeMethods.Login(this.MessageHandle))
                {
                    if (!this.hiproWrapper.SafeNativeMethods.SetHIInterfaceToDefault())
                    {
                        return false;
                    }
                }
                else if (!isUSBConnection)
                {
                    // On a COM connection, a failed direct login falls back to scanning the ports;
                    // a failed USB login just returns false.
                    if (!this.hiproWrapper.SetupComPort(cancellationToken))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex) when (!(ex is MediumException))
            {
                // Every other exception is reported as false, while MediumExceptions propagate.
                return false;
            }
            finally
            {
                foreach (var handle in openedHandles)
                {
                    this.hiproWrapper.CloseFtdiDevice(handle);
                }
            }

            // Checked once more after the opened handles are closed and before the system id is
            // read, so a late cancel throws instead of returning true.
            cancellationToken.ThrowIfCancellationRequested();
            this.SetMediumVersionInfo(isUSBConnection);
            return true;
        }

        private void Logout()
        {
            // The result of the interface reset is ignored; only the logout result decides whether
            // this throws and whether the version info is cleared.
            this.hiproWrapper.SafeNativeMethods.SetHIInterfaceToDefault();
            if (!this.hiproWrapper.SafeNativeMethods.Logout())
            {
                throw this.hiproWrapper.CreateMediumServiceException("Logout() failed");
            }

            this.MediumVersionInfo = null;
        }
    }
}
