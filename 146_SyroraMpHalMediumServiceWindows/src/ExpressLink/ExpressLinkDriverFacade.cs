/*
 * Serializes every ExpressLink driver call under one lock and turns the driver's last error code
 * into a MediumException. The driver instance is kept until CloseMedium or a load failure drops
 * it, and then it is recreated on the next call. A separate flag records whether a call has
 * succeeded since the medium was last closed or marked for initialization. IsOpen reads that flag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Syrora.MpHal.MediumService.Windows.ExpressLink;

/// <summary>
/// Typed layer over the ExpressLink driver. The driver is created on first use (and again after
/// CloseMedium); a driver that cannot be created or answers with an error code is reported as a
/// MediumException.
/// </summary>
internal sealed class ExpressLinkDriverFacade : IExpressLinkDriverFacade, IDisposable
{
    private const int ReadTimeout = 1000;
    /// <summary>
    /// 3 bytes, which come back as 6 hex characters; GetVersion relies on that length.
    /// </summary>
    private const int StatusBitsToReceive = 3 * 8;
    private const int SerialNumberBitsToReceive = 4 * 8;
    private readonly Func<IExpressLinkDriver> createDriver;
    private readonly object syncRoot = new object();
    private IExpressLinkDriver driver;
    /// <summary>
    /// Cleared only by a call that the driver reports as successful.
    /// </summary>
    private bool needsInitialization = true;

    public ExpressLinkDriverFacade()
        : this(() => new SiSlGALMERIAWrapper())
    {
    }

    public ExpressLinkDriverFacade(Func<IExpressLinkDriver> createDriver)
    {
        this.createDriver = createDriver ?? (() => new SiSlGALMERIAWrapper());
    }

    public bool IsOpen
    {
        get
        {
            lock (syncRoot)
            {
                // The medium counts as open only after a successful call since creation,
                // CloseMedium or MediumNeedsInitialization.
                return driver != null && !needsInitialization;
            }
        }
    }

    public string ReceiveCommand_Hex(string port, string sendData, int bitsToSend, int bitsToReceive)
        => Run(d => d.ReceiveCommandHex(port, sendData, bitsToSend, bitsToReceive, ReadTimeout), "ReceiveCommand");

    public void SendProgrammerCommand_Hex(ExpressLinkCommand command, int bitsToSend, bool sendLengthWithCommand, string data)
        => Run(d =>
        {
            d.SendProgrammerCommandHex((int)command, bitsToSend, sendLengthWithCommand, data);
            // Run expects a string result, so the send returns null to fit that shape.
            return (string)null;
        }, command.ToString());

    /// <summary>
    /// The programmer's name, serial number and firmware version; empty when no programmer
    /// answers the status request.
    /// </summary>
    public IDictionary<string, string> GetVersion()
    {
        var version = new Dictionary<string, string>();
        var status = ReadMediumVersion();
        // A missing or short answer yields an empty dictionary and no serial-number request is
        // made.
        if (string.IsNullOrEmpty(status) || status.Length < 6)
        {
            return version;
        }

        // The two hex pairs after the first byte are the version; for example "xx2305" gives 0x23
        // = 35, shown as 3.5, and 0x05 = 5, so "3.5.5".
        var major = int.Parse(status.AsSpan(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture) / 10.0;
        var minor = int.Parse(status.AsSpan(4, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        // A separate Run call, so the lock is released between the status and serial-number
        // requests.
        var serialNumber = Run(d => d.ReceiveProgrammerCommandHex((int)ExpressLinkCommand.ReadSerialNumber, SerialNumberBitsToReceive, false), ExpressLinkCommand.ReadSerialNumber.ToString());

        version.Add("Name", "ExpressLink");
        version.Add("SerialNo", serialNumber ?? string.Empty);
        version.Add("FirmwareVersion", major.ToString("0.0", CultureInfo.InvariantCulture) + "." + minor.ToString(CultureInfo.InvariantCulture));
        return version;
    }

    /// <summary>
    /// The status answer as hex text; characters 2-5 hold the firmware version.
    /// </summary>
    public string ReadMediumVersion()
        => Run(d => d.ReceiveProgrammerCommandHex((int)ExpressLinkCommand.StatusRequest, StatusBitsToReceive, false), ExpressLinkCommand.StatusRequest.ToString());

    public void CloseMedium()
    {
        lock (syncRoot)
        {
            driver?.Dispose();
            driver = null;
            // Forces the next Run to create a new driver and leaves IsOpen false until a call
            // succeeds.
            needsInitialization = true;
        }
    }

    public void MediumNeedsInitialization()
    {
        lock (syncRoot)
        {
            // Keeps the current driver but reports the medium as not open until the next
            // successful call.
            needsInitialization = true;
        }
    }

    public void Dispose() => CloseMedium();

    private string Run(Func<IExpressLinkDriver, string> call, string operation)
    {
        lock (syncRoot)
        {
            try
            {
                // Creates the driver on first use or after it was dropped; a creation failure with
                // a load error is caught below like a call failure.
                driver ??= createDriver();
                var result = call(driver);
                // Errors are read after the call, so the result of a failed call is discarded.
                var errorCode = driver.GetLastErrorCode();
                if (errorCode != (int)ExpressLinkReturnCode.SI_SUCCESS)
                {
                    // Codes outside the enum are named UNKNOWN, and the raw number still appears
                    // in the message.
                    var returnCode = Enum.IsDefined(typeof(ExpressLinkReturnCode), errorCode) ? (ExpressLinkReturnCode)errorCode : ExpressLinkReturnCode.UNKNOWN;
                    // The exception's boolean flag is set only for a read timeout.
                    throw new MediumException(ErrorId.MediumNotAvailable, returnCode == ExpressLinkReturnCode.SI_READ_TIMED_OUT,
                        FormattableString.Invariant($"ExpressLink {operation} failed: {returnCode} ({errorCode})"));
                }

                needsInitialization = false;
                return result;
            }
            catch (MediumException)
            {
                // Driver errors pass through unchanged and keep the current driver.
                throw;
            }
            catch (Exception exception) when (exception is DllNotFoundException || exception is EntryPointNotFoundException || exception is BadImageFormatException)
            {
                // A driver whose library cannot be loaded is dropped, so the next call tries to
                // create it again.
                driver = null;
                throw new MediumException(ErrorId.MediumNotAvailable, false, "The ExpressLink driver is not installed: " + exception.Message, exception);
            }
        }
    }
}
