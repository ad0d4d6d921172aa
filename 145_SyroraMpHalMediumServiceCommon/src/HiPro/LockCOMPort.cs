/*
 * Holds the HI-PRO COM port lock for the lifetime of an instance: the constructor takes the lock
 * and Dispose releases it, and either call throws a MediumException when the native call fails.
 * When the first lock attempt fails, the constructor reconfigures the connection and retries,
 * first through the USB settings and then across the serial ports.
 */
namespace Syrora.MpHal.MediumService.Common.HiPro
{
    using System;
    using System.Linq;
    using System.Text;

    internal sealed class LockCOMPort
        : ILockCOMPort
    {
        private readonly IHiproWrapper hiproWrapper;
        private readonly IPortsProvider portsProvider;

        public LockCOMPort(
                        IHiproWrapper hiproWrapper,
                       IPortsProvider portsProvider)
        {
            this.hiproWrapper = hiproWrapper;
            this.portsProvider = portsProvider;
            try
            {
                this.DoLoginWithFailureCleanUp();
            }
            catch (MediumException)
            {
                bool wasSuccessful = false;
                string error = string.Empty;
                // USB settings are tried first; if they are accepted, the lock is retried once.
                if (!this.hiproWrapper.SafeNativeMethods.SetUsbSettings(true, true, true))
                {
                    this.hiproWrapper.SafeNativeMethods.SetUsbSettings(false, true, false);

                    var ports = this.portsProvider.Ports;

                    // With no ports the loop below does nothing, and this text is added to the
                    // final error.
                    if (!ports.Any())
                    {
                        wasSuccessful = false;
                        error = "\r\nNo Com Ports available";
                    }

                    for (var p = 0; p < ports.Length; p++)
                    {
                        // Skips a port whose last path segment starts with BtPort, compared
                        // ordinally and case-sensitively.
                        if (string.Compare(
                            ports[p].Substring(ports[p].LastIndexOf('\\') + 1),
                            0,
                            "BtPort",
                            0,
                            6,
                            StringComparison.Ordinal) != 0)
                        {
                            StringBuilder port = new(
                                        this.portsProvider.GetPortValue(ports[p]) + ",19200",
                                        20);

                            if (this.hiproWrapper.SafeNativeMethods.SetComSettings(
                                port,
                                true))
                            {
                                // The first port that accepts the settings gets a single lock
                                // retry. If that retry throws, the exception leaves the
                                // constructor and later ports are not tried.
                                this.DoLoginWithFailureCleanUp();
                                wasSuccessful = true;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    this.DoLoginWithFailureCleanUp();
                    wasSuccessful = true;
                }

                if (!wasSuccessful)
                {
                    throw this.hiproWrapper.CreateMediumServiceException(
                        "LockComPort() failed" + error);
                }
            }
        }

        private void DoLoginWithFailureCleanUp()
        {
            if (!this.hiproWrapper.DoLockCOMPort())
            {
                throw this.hiproWrapper.CreateMediumServiceException("LockComPort() failed");
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            // Unlocking happens only on the managed path, and a failed unlock throws out of
            // Dispose.
            if (disposing && !this.hiproWrapper.DoUnLockCOMPort())
            {
                throw this.hiproWrapper.CreateMediumServiceException("UnLockComPort() failed");
            }
        }
    }
}
