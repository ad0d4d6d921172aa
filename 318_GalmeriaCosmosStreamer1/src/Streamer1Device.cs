/*
 * Exposes a Streamer1 unit as an ICosmosDevice through MEF. The importing constructor receives the
 * device path, interface GUID and virtual flag, and sets the USB filter. When MEF reports its
 * imports satisfied, it builds a datagram transport over the device path and wraps it in
 * StreamerUpgradeProtocolFacade. It then loads plugin assemblies beside this one so an
 * IFirmwareUpgrade export can be resolved against that facade and this device. Device queries go
 * through the facade, check the reported mode first, and turn a Streamer1ProtocolException into a
 * false return with a sentinel value. The protocol field is null until OnImportsSatisfied has run.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Reflection;
using Galmeria.Cosmos.WinUsb;

namespace Galmeria.Cosmos.Streamer1
{
    [Export("Streamer1", typeof(ICosmosDevice))]
    public class Streamer1Device : CosmosDevice, IPartImportsSatisfiedNotification, ICosmosDeviceConnection
    {
        /// <summary>
        /// MEF supplies the three constructor values by the contract names in the Import
        /// attributes; only the device filter is created here, and the transport waits for
        /// OnImportsSatisfied.
        /// </summary>
        [ImportingConstructor]
        public Streamer1Device(
            [Import("DevicePath")]string devicePath,
            [Import("DeviceInterface")]Guid deviceInterface,
            [Import("VirtualDevice")]bool virtualDevice)
            : base(devicePath, deviceInterface, virtualDevice)
        {
            this.deviceFilter = new Streamer1DeviceFilter();
        }

        /// <summary>
        /// Only Application mode returns a real version; other modes, or a protocol exception, fall
        /// through to 0.0.0 with false.
        /// </summary>
        public override bool GetFirmwareVersion(out System.Version version)
        {
            try
            {
                if (protocol.GetMode() == Mode.Application)
                {
                    version = protocol.DeviceVersion();

                    return true;
                }
            }
            catch (Streamer1ProtocolException) { }

            version = new System.Version(0, 0, 0);
            return false;
        }

        public override bool GetBootloaderVersion(out System.Version version)
        {
            version = new System.Version(0, 0, 0);
            return false;
        }

        public override bool GetDeviceMode(out EDeviceMode deviceMode)
        {
            // Before OnImportsSatisfied has created the facade, the method reports Unknown instead
            // of calling into a null protocol.
            if (this.protocol == null)
            {
                deviceMode = EDeviceMode.Unknown;
                return false;
            }

            try
            {
                // An Unknown or unrecognised protocol mode still returns true with
                // EDeviceMode.Unknown; false comes only from the null guard or a protocol
                // exception.
                switch (protocol.GetMode())
                {
                    case Mode.Application:
                        deviceMode = EDeviceMode.Application;
                        break;
                    case Mode.Bootloader:
                        deviceMode = EDeviceMode.Bootloader;
                        break;
                    case Mode.Upgrader:
                        deviceMode = EDeviceMode.Upgrader;
                        break;
                    case Mode.Unknown:
                        deviceMode = EDeviceMode.Unknown;
                        break;
                    default:
                        deviceMode = EDeviceMode.Unknown;
                        break;
                }

                return true;
            }
            catch (Streamer1ProtocolException)
            {
                deviceMode = EDeviceMode.Unknown;
                return false;
            }
        }

        /// <summary>
        /// This method and the two after it return fixed "not supported" answers without contacting
        /// the device.
        /// </summary>
        public override bool GetProtocolVersion(out System.Version version)
        {
            version = new Version(0, 0, 0);
            return false;
        }

        public override bool Getdll_to_deviceProtocolVersion(out System.Version version)
        {
            version = new Version(0, 0, 0);
            return false;
        }

        public override bool TestSetdll_to_deviceProtocolVersion(Version version)
        {
            return false;
        }

        public override bool GetSerialNumber(out int serial)
        {
            try
            {
                Mode mode = protocol.GetMode();

                // The serial is read in Application or Upgrader mode; Bootloader and Unknown modes
                // give -1 and false.
                if (mode == Mode.Application || mode == Mode.Upgrader)
                {
                    serial = (int)protocol.GetNearlinkSerialNumber();

                    return true;
                }
            }
            catch (Streamer1ProtocolException) { }

            serial = -1;
            return false;
        }

        /// <summary>
        /// Product, vendor and board names are constants, so these calls succeed even before the
        /// transport exists.
        /// </summary>
        public override bool GetProduct(out string product)
        {
            product = "Streamer1";
            return true;
        }

        public override bool GetVendor(out string vendor)
        {
            vendor = "Belmerex";
            return true;
        }

        public override bool GetDeviceOemId(out int oem)
        {
            try
            {
                Mode mode = protocol.GetMode();

                if (mode == Mode.Application || mode == Mode.Upgrader)
                {
                    // The first product value maps to OEM id 0 and the second to 1; any other
                    // product, or a mode other than Application or Upgrader, yields -1 and false.
                    switch (protocol.GetProduct())
                    {
                        case Product.BelmerexStreamer:
                            oem = 0;
                            return true;
                        case Product.BelverioSoundGate:
                            oem = 1;
                            return true;
                        default:
                            break;
                    }
                }
            }
            catch (Streamer1ProtocolException) { }

            oem = -1;
            return false;
        }

        public override bool GetCompanyId(out int company)
        {
            company = -1;
            return false;
        }

        public override bool GetBoard(out string board)
        {
            board = "Streamer1Board";
            return true;
        }

        /// <summary>
        /// Null when no plugin in the catalog exports an IFirmwareUpgrade named "Streamer1", or
        /// before OnImportsSatisfied has run.
        /// </summary>
        public override IFirmwareUpgrade FirmwareUpgrade
        {
            get { return firmwareUpgrade; }
        }

        public void OnImportsSatisfied()
        {
            // The catalog scans the directory that holds this assembly for files matching
            // "*.CosmosPlugin.dll", so an upgrader plugin must be deployed next to it.
            CompositionContainer container = new CompositionContainer(
                new DirectoryCatalog(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "*.CosmosPlugin.dll"));

            this.transport = new DatagramTransport(this.devicePath);
            ((INautilusTransport)this.transport).Factory = new DatagramFactory(() => { return new Datagram(); });
            this.protocol = new StreamerUpgradeProtocolFacade((INautilusTransport)this.transport);

            // Ensure imports get the Upgrader facade
            container.ComposeExportedValue<StreamerUpgradeProtocolFacade>(protocol);

            // Ensure upgrader gets this reference so they can communicate on the transport
            container.ComposeExportedValue<Streamer1Device>(this);

            // Resolved only after the facade and this device are registered above, so an upgrader
            // that imports either one can be composed; if no export matches, the result is null.
            this.firmwareUpgrade = container.GetExportedValueOrDefault<IFirmwareUpgrade>("Streamer1");
        }

        private StreamerUpgradeProtocolFacade protocol;

        private IFirmwareUpgrade firmwareUpgrade;
    }
}
