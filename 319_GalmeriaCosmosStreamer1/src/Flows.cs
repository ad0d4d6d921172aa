namespace Galmeria.Cosmos.Streamer1
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class FlowProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Estimated time (ms) the flow still needs.
        /// </summary>
        public int RemainingTime { get; set; }
    }

    /// <summary>
    /// One step of the streamer upgrade. Execute runs the step, repeating it up to maxRetries
    /// more times while it fails with a protocol error; then the step fails with a
    /// Streamer1FirmwareUpgradeFlowException.
    /// </summary>
    internal abstract class FlowBase
    {
        private readonly int maxRetries;

        protected FlowBase(int maxRetries)
        {
            this.maxRetries = maxRetries;
        }

        /// <summary>
        /// Estimated duration of the whole step in ms.
        /// </summary>
        public abstract int EstimatedDuration { get; }

        public event EventHandler<FlowProgressEventArgs> FlowProgressChanged = (_, __) => { };

        public void Execute()
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    this.Run();
                    return;
                }
                catch (Streamer1ProtocolException e)
                {
                    if (attempt >= this.maxRetries)
                    {
                        throw new Streamer1FirmwareUpgradeFlowException(this.GetType().Name + " failed", e);
                    }
                }
            }
        }

        protected abstract void Run();

        /// <summary>
        /// Reports progress inside the step as the share of it done so far.
        /// </summary>
        protected void ReportProgress(long done, long total)
        {
            int remaining = total <= 0 ? 0 : (int)(this.EstimatedDuration * (total - done) / total);
            this.FlowProgressChanged(this, new FlowProgressEventArgs { RemainingTime = remaining });
        }
    }

    /// <summary>
    /// Puts the streamer's USB handling in manual (PC driven) or automatic mode.
    /// </summary>
    internal class SetUSBModeFlow : FlowBase
    {
        private readonly StreamerUpgradeProtocolFacade facade;
        private readonly bool manualMode;

        public SetUSBModeFlow(StreamerUpgradeProtocolFacade facade, bool manualMode, int maxRetries)
            : base(maxRetries)
        {
            this.facade = facade;
            this.manualMode = manualMode;
        }

        public override int EstimatedDuration => 500;

        protected override void Run()
        {
            this.facade.SetUSBMode(this.manualMode);
        }
    }

    /// <summary>
    /// Writes a streamer image page by page in the page layout the device reports.
    /// </summary>
    internal abstract class TransferStreamerImage : FlowBase
    {
        protected const int MillisecondsPerPage = 40;
        protected readonly Streamer1Device device;
        protected readonly StreamerUpgradeProtocolFacade facade;
        protected readonly IStreamerFirmwareImage image;

        protected TransferStreamerImage(Streamer1Device device, StreamerUpgradeProtocolFacade facade, IStreamerFirmwareImage image, int maxRetries)
            : base(maxRetries)
        {
            this.device = device;
            this.facade = facade;
            this.image = image;
        }

        public override int EstimatedDuration => 2000 + this.image.CountPages() * MillisecondsPerPage;

        protected void WritePages(PageInfo pageInfo)
        {
            this.image.SetPageInfo((int)pageInfo.PageCount, (int)pageInfo.PageSize);
            this.image.Reset();
            int pages = this.image.CountPages();
            byte[] page = new byte[pageInfo.PageSize];
            for (int pageNumber = 0; pageNumber < pages; pageNumber++)
            {
                this.image.GetNextPage(page);
                this.facade.WritePage(pageNumber, page);
                this.ReportProgress(pageNumber + 1, pages);
            }
        }
    }

    /// <summary>
    /// The Bluetooth upgrader image goes into the upgrade area, written in upgrade programming mode.
    /// </summary>
    internal class TransferStreamerUpgraderImage : TransferStreamerImage
    {
        public TransferStreamerUpgraderImage(Streamer1Device device, StreamerUpgradeProtocolFacade facade, IStreamerFirmwareImage image, int maxRetries)
            : base(device, facade, image, maxRetries)
        {
        }

        protected override void Run()
        {
            PageInfo pageInfo = this.facade.GetUpgradePageInfo();
            this.facade.OpenUpgradeProgrammingMode();
            this.WritePages(pageInfo);
        }
    }

    /// <summary>
    /// The streamer application: the application area is erased (the device stays in its
    /// bootloader), written, and the device is started in the new application.
    /// </summary>
    internal class TransferStreamerApplicationImage : TransferStreamerImage
    {
        public TransferStreamerApplicationImage(Streamer1Device device, StreamerUpgradeProtocolFacade facade, IStreamerFirmwareImage image, int maxRetries)
            : base(device, facade, image, maxRetries)
        {
        }

        protected override void Run()
        {
            this.facade.SetBootLoader();
            PageInfo pageInfo = this.facade.GetPageInfo();
            this.WritePages(pageInfo);
        }
    }

    /// <summary>
    /// Reads every page of an image back and has the image compare it.
    /// </summary>
    internal class VerifyStreamerImage : FlowBase
    {
        private readonly StreamerUpgradeProtocolFacade facade;
        private readonly IStreamerFirmwareImage image;

        public VerifyStreamerImage(StreamerUpgradeProtocolFacade facade, IStreamerFirmwareImage image, int maxRetries)
            : base(maxRetries)
        {
            this.facade = facade;
            this.image = image;
        }

        public override int EstimatedDuration => 1000 + this.image.CountPages() * 20;

        protected override void Run()
        {
            int pages = this.image.CountPages();
            for (int pageNumber = 0; pageNumber < pages; pageNumber++)
            {
                this.image.VerifyPage(this.facade.ReadPage((uint)pageNumber), pageNumber);
                this.ReportProgress(pageNumber + 1, pages);
            }
        }
    }

    /// <summary>
    /// Streams the Bluetooth (DFU) image to the Bluetooth module in the chunks it has room for.
    /// </summary>
    internal class TransferBluetoothImage : FlowBase
    {
        private readonly StreamerUpgradeProtocolFacade facade;
        private readonly IBluetoothFirmwareImage image;

        public TransferBluetoothImage(StreamerUpgradeProtocolFacade facade, IBluetoothFirmwareImage image, int maxRetries)
            : base(maxRetries)
        {
            this.facade = facade;
            this.image = image;
        }

        public override int EstimatedDuration => 10000 + (int)(this.image.Size / 10);

        protected override void Run()
        {
            this.image.Reset();
            this.facade.CheckBluetoothUpgradeReady();
            this.facade.StartBluetoothUpgrade((uint)this.image.Size);
            uint index = 0;
            byte[] chunk = new byte[4096];
            while (index < this.image.Size)
            {
                int free = this.facade.BluetoothUpgradeWriteFree(index);
                if (free <= 0)
                {
                    continue;
                }
                uint count = this.image.GetNextPage(chunk, Math.Min(free, chunk.Length));
                if (count == 0)
                {
                    break;
                }
                this.facade.BluetoothWrite(index, count, chunk);
                index += count;
                this.ReportProgress(index, this.image.Size);
            }
            this.facade.WaitForExitBluetoothUpgradeMode();
        }
    }

    /// <summary>
    /// Writes the package's Bluetooth module settings once the module runs the package's version.
    /// </summary>
    internal class WriteBluetoothSettingsFlow : FlowBase
    {
        private readonly StreamerUpgradeProtocolFacade facade;
        private readonly List<BluetoothSetting> settings;
        private readonly Version version;
        private readonly int writeRetries;

        public WriteBluetoothSettingsFlow(StreamerUpgradeProtocolFacade facade, IEnumerable<BluetoothSetting> settings, Version version, int maxRetries)
            : base(maxRetries)
        {
            this.facade = facade;
            this.settings = settings.ToList();
            this.version = version;
            this.writeRetries = maxRetries;
        }

        public override int EstimatedDuration => 2000 + this.settings.Count * 200;

        protected override void Run()
        {
            Version running = this.facade.GetBluetoothVersion(ProtocolMode.Streamer);
            if (running != this.version)
            {
                throw new Streamer1ProtocolException("Bluetooth module runs version " + running + ", the package needs " + this.version);
            }
            for (int i = 0; i < this.settings.Count; i++)
            {
                this.facade.WriteBluetoothSetting(this.settings[i], this.writeRetries);
                this.facade.WaitForWriteBluetoothSettingSuccess();
                this.ReportProgress(i + 1, this.settings.Count);
            }
            this.facade.FinishBluetoothMode();
            this.facade.WaitForBluetoothIdle();
        }
    }
}
