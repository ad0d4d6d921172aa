/*
 * Wraps a dongle protocol core so that commands reach the dongle one at a time and fit around BLE
 * scanning. Each command wrapper takes a single-slot semaphore and pauses an active scan through
 * the base layer. It waits for that pause to be confirmed, sends the command, then resumes the
 * scan and frees the slot. Advertising reports from the base layer are queued by
 * OnAdvertiseReport, and a background loop started by the constructor hands them to subscribers,
 * with ForwardAdvReports as the gate. Scan-enable confirmations set CfmEvent, which command paths
 * wait on with a timeout; firmware without confirmations gets a synthesized one.
 */
using Galmeria.Cosmos.Nautilus;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// The commands are declared new rather than override, so a call made through a
    /// LeylineProxyProtocolCore-typed reference binds to the base method and skips the pausing and
    /// locking done here.
    /// </summary>
    public class LeylineProxyProtocol : LeylineProxyProtocolCore, ICsrBleConnection, ICsrGattClient, ICsrLed
    {
        /// <summary>
        /// Holds whether the caller last turned scanning on. CmdProcessingStart and
        /// CmdProcessingEnd read it to decide whether to pause and resume around a command, and
        /// Dispose reads it to decide whether to turn scanning off.
        /// </summary>
        private bool ScanningActive = false;
        /// <summary>
        /// Gates both queuing in OnAdvertiseReport and delivery in AdvRepForwarder. It is cleared
        /// while a scan is paused or changing, so reports from that window are dropped.
        /// </summary>
        private bool ForwardAdvReports = false;
        /// <summary>
        /// Manual-reset, so once ScanEnableCfmEvent sets it, it stays set until a waiter resets it.
        /// WaitScanConfirmation resets it under a lock after every wait.
        /// </summary>
        private System.Threading.ManualResetEvent CfmEvent;
        /// <summary>
        /// Created with one slot (maxAllowedCmds), so only one command or scan change is in
        /// progress with the dongle at a time.
        /// </summary>
        private System.Threading.SemaphoreSlim cmdSemaphore;
        /// <summary>
        /// Milliseconds CmdProcessingStart waits for the slot. CsrBleConnectionScanEnable uses its
        /// own 5000 ms wait.
        /// </summary>
        private const UInt16 cmdSemaphoreTimeOut = 1500;
        private const int maxAllowedCmds = 1;
        /// <summary>
        /// FIFO hand-off from OnAdvertiseReport to AdvRepForwarder. Every access locks the list
        /// object itself.
        /// </summary>
        private List<AdvData> AdvRepList;
        /// <summary>
        /// Holds one advertising report's callback arguments, so the report can be raised again
        /// later from the forwarder task with the same values.
        /// </summary>
        private struct AdvData
        {
            public byte NumReports;
            public byte EventType;
            public byte CurrentAddressType;
            public byte[] CurrentAddress;
            public byte PermanentAddressType;
            public byte[] PermanentAddress;
            public sbyte Rssi;
            public byte[] Data;
        }
        /// <summary>
        /// Loop condition for AdvRepForwarder. After it is cleared, the loop ends within about one
        /// 10 ms poll and then sets AdvRepForwarderStopped.
        /// </summary>
        private bool RunAdvRepForwarder = true;
        /// <summary>
        /// Set once, by the forwarder when its loop exits. Dispose waits up to 1000 ms on it.
        /// </summary>
        private System.Threading.AutoResetEvent AdvRepForwarderStopped = new System.Threading.AutoResetEvent(false);
        /// <summary>
        /// The thread that last delivered an advertising report. Code running on this thread skips
        /// the semaphore and the scan pause and resume, so that thread is not blocked waiting on
        /// confirmations.
        /// </summary>
        private System.Threading.Thread dongleEventThread = null;
        /// <summary>
        /// When set, the next scan confirmation is passed on to CsrBleConnectionScanEnableCfm
        /// subscribers. ScanEnableCfmEvent clears it after every confirmation, so the pauses and
        /// resumes made around commands are never reported.
        /// </summary>
        private bool forwardScanCfmEvent = false;
        private bool disposed;
        /// <summary>
        /// Milliseconds to wait for a scan confirmation: 3000, or 1000 when the firmware does not
        /// send confirmations.
        /// </summary>
        private UInt16 eventTimeOut;

        /// <summary>
        /// These events hide the base events of the same name. The base events are consumed by the
        /// handlers registered in the constructor, and subscribers here receive only forwarded
        /// confirmations and queued reports.
        /// </summary>
        public event CsrBleConnectionScanEnableCfmEvent CsrBleConnectionScanEnableCfm;
        public event CsrBleConnectionAdvertiseReportEvent CsrBleConnectionAdvertiseReport;

        /// <summary>
        /// Leaves the dongle with scanning off and the forwarder running. The report queue is
        /// created after the initial scan disable; forwarding is off at that point, so
        /// OnAdvertiseReport does not touch the list yet.
        /// </summary>
        public LeylineProxyProtocol(ProtocolEndpoint e) : base(e)
        {
            eventTimeOut = 3000;
            // Register events over dongle API
            base.CsrBleConnectionScanEnableCfm += new CsrBleConnectionScanEnableCfmEvent(ScanEnableCfmEvent);
            base.CsrBleConnectionAdvertiseReport += new CsrBleConnectionAdvertiseReportEvent(OnAdvertiseReport);

            // Order matters here. The semaphore and CfmEvent must exist before
            // CheckDongleSupportForCfm, because it goes through the InfoVersion wrapper and
            // CmdProcessingStart. dongleSupportsCfm must be known before the first
            // CsrBleConnectionScanEnable, which uses it to choose between waiting and a
            // synthesized confirmation.
            cmdSemaphore = new System.Threading.SemaphoreSlim(maxAllowedCmds, maxAllowedCmds);
            CfmEvent = new System.Threading.ManualResetEvent(false);
            forwardScanCfmEvent = true;
            dongleSupportsCfm = CheckDongleSupportForCfm();
            if (!dongleSupportsCfm)
            {
                // Cfm hardcoded to work, so reduce timeout cost
                eventTimeOut = 1000;
            }
            // Calls this class's wrapper, not the base method, so the disable takes the semaphore
            // and leaves ScanningActive and ForwardAdvReports false.
            CsrBleConnectionScanEnable(0);
            // Makes one more wait of up to eventTimeOut, then resets the event so a set state
            // cannot satisfy the next command's confirmation wait.
            CfmEvent.WaitOne((int)eventTimeOut);
            CfmEvent.Reset();
            AdvRepList = new List<AdvData>();
            // The async void method returns at its first await, leaving its loop running on a
            // thread-pool task until Dispose clears RunAdvRepForwarder.
            AdvRepForwarder();
        }

        /// <summary>
        /// The finalizer runs the same Dispose path. That includes waits of up to 1000 ms for the
        /// forwarder and up to eventTimeOut for a scan disable.
        /// </summary>
        ~LeylineProxyProtocol()
        {
            Dispose();
        }

        /// <summary>
        /// Decided once in the constructor. When false, CsrBleConnectionScanEnable sleeps 500 ms
        /// and raises a status 0 confirmation itself instead of waiting on CfmEvent.
        /// </summary>
        private bool dongleSupportsCfm;
        /// <summary>
        /// Check if the dongle firmware supports CsrBleConnectionScanEnableCfm
        /// This was only implemented from 3.3.0.3
        /// </summary>
        private bool CheckDongleSupportForCfm()
        {
            byte Mode, Major, Minor, Build;
            // Goes through the InfoVersion wrapper, so cmdSemaphore must already exist. If the
            // call fails, the result is false and the version bytes are not examined.
            if (InfoVersion(out Mode, out Major, out Minor, out Build))
            {
                if ((Major > 3) || (Major == 3 && Minor > 0) || (Major == 3 && Build >= 3))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stops forwarding and the forwarder first, then scanning if it was on, then the base
        /// endpoint. After that it releases the wait handles.
        /// </summary>
        public void Dispose()
        {
            // Both flags are cleared before the disposed check, so every call, repeats included,
            // stops forwarding and asks the loop to exit.
            ForwardAdvReports = false;
            RunAdvRepForwarder = false;
            if (!disposed)
            {
                disposed = true;
                // Gives the forwarder up to 1000 ms to notice RunAdvRepForwarder is false and set
                // its stopped event. The return value is not checked, and disposal continues in
                // either case.
                AdvRepForwarderStopped.WaitOne(1000);
                if (ScanningActive)
                {
                    // Turns scanning off through the wrapper so the dongle is not left scanning.
                    // This path needs cmdSemaphore and CfmEvent, which is why both are disposed
                    // only after it.
                    CsrBleConnectionScanEnable(0);
                    CfmEvent.WaitOne((int)eventTimeOut);
                }
                base.Stop();
                if (cmdSemaphore != null)
                {
                    cmdSemaphore.Dispose();
                    cmdSemaphore = null;
                }
                if (CfmEvent != null)
                {
                    CfmEvent.Dispose();
                    CfmEvent = null;
                }
            }
        }

        /// <summary>
        /// Takes the command slot and pauses an active scan. It returns false only when the base
        /// scan disable fails; the wrapper then skips both its command and CmdProcessingEnd. On the
        /// dongle event thread it does nothing and returns true.
        /// </summary>
        private bool CmdProcessingStart()
        {
            bool rslt = true;
            if (dongleEventThread != System.Threading.Thread.CurrentThread)
            {
                // Use semaphore to allow a single CsrBleConnectionScanEnable command execution
                cmdSemaphore.Wait(cmdSemaphoreTimeOut);
                if (ScanningActive)
                {
                    // Disable scanning
                    ForwardAdvReports = false;
                    // Calls the base method directly, because the public
                    // CsrBleConnectionScanEnable would wait again on the semaphore this thread now
                    // holds. ScanningActive stays true so that CmdProcessingEnd knows to resume.
                    rslt = base.CsrBleConnectionScanEnable(0);
                    WaitScanConfirmation();
                }
            }
            return rslt;
        }

        /// <summary>
        /// Resumes a scan paused by CmdProcessingStart and frees the slot. Its result reflects only
        /// the scan re-enable, and the wrappers ignore it.
        /// </summary>
        private bool CmdProcessingEnd()
        {
            bool rslt = true;
            if (dongleEventThread != System.Threading.Thread.CurrentThread)
            {
                if (ScanningActive)
                {
                    // Enable scanning
                    rslt = base.CsrBleConnectionScanEnable(1);
                    WaitScanConfirmation();
                    // Forwarding is turned back on only after the resume confirmation arrives or
                    // its wait times out.
                    ForwardAdvReports = true;
                }
                // This guard keeps the count at or below maxAllowedCmds. SemaphoreSlim throws
                // SemaphoreFullException when released past its maximum, which a release without a
                // matching acquire would otherwise trigger.
                if (cmdSemaphore.CurrentCount < maxAllowedCmds)
                {
                    cmdSemaphore.Release();
                }
            }
            return rslt;
        }

        /// <summary>
        /// Set when a confirmation wait expires. A confirmation that arrives late is then absorbed
        /// by ScanEnableCfmEvent instead of setting CfmEvent for the next waiter.
        /// </summary>
        private bool hasScanTimedOut = false;
        /// <summary>
        /// Blocks up to eventTimeOut ms for CfmEvent, then clears it. Example: the wait expires at
        /// 3000 ms and hasScanTimedOut becomes true. A confirmation arriving at 3200 ms leaves
        /// CfmEvent unset and clears the flag, so the next wait can only be satisfied by its own
        /// confirmation.
        /// </summary>
        private void WaitScanConfirmation()
        {
            if (dongleEventThread != System.Threading.Thread.CurrentThread)
            {
                // Clears any timeout left from a previous wait before this wait starts.
                hasScanTimedOut = false;
                System.Threading.Tasks.Task.Yield();
                hasScanTimedOut = !CfmEvent.WaitOne((int)eventTimeOut);
                // Takes the same lock as ScanEnableCfmEvent, so this Reset cannot interleave with
                // the handler's check-and-set.
                lock (CfmEvent)
                {
                    CfmEvent.Reset();
                }
            }
        }

        /// <summary>
        /// As an async void method it cannot be awaited and its exceptions are not observed by the
        /// caller. Its end is signalled only through AdvRepForwarderStopped. The loop delivers
        /// reports oldest first, one per pass.
        /// </summary>
        private async void AdvRepForwarder()
        {
            await Task.Run(async () =>
            {
                AdvData report = new AdvData();
                while (RunAdvRepForwarder)
                {
                    bool report2Send = false;
                    // Only the dequeue happens under the lock. The event is raised outside it, so
                    // OnAdvertiseReport can keep queuing while subscribers run.
                    lock (AdvRepList)
                    {
                        if (AdvRepList.Count > 0)
                        {
                            report = AdvRepList[0];
                            AdvRepList.RemoveAt(0);
                            report2Send = true;
                        }
                    }
                    if (report2Send)
                    {
                        // ForwardAdvReports is checked again at delivery time. Reports dequeued
                        // while scanning is paused, changing or being disposed are discarded
                        // rather than delivered later.
                        if (ForwardAdvReports && CsrBleConnectionAdvertiseReport != null)
                        {
                            CsrBleConnectionAdvertiseReport(report.NumReports, report.EventType, report.CurrentAddressType, report.CurrentAddress, report.PermanentAddressType, report.PermanentAddress, report.Rssi, report.Data);
                        }
                        await Task.Yield();
                    }
                    else
                    {
                        // When the queue is empty the loop polls every 10 ms. This also bounds how
                        // long the loop takes to notice RunAdvRepForwarder has been cleared.
                        System.Threading.Thread.Sleep(10);
                    }
                }
                AdvRepForwarderStopped.Set();
            });
        }

        /// <summary>
        /// Handles base advertising reports. It records the calling thread as dongleEventThread
        /// first, even when the report is then dropped.
        /// </summary>
        private void OnAdvertiseReport(byte NumReports, byte EventType, byte CurrentAddressType, byte[] CurrentAddress,
            byte PermanentAddressType, byte[] PermanentAddress, sbyte Rssi, byte[] Data)
        {
            dongleEventThread = System.Threading.Thread.CurrentThread;
            // Reports that arrive while forwarding is off, including during a command's scan
            // pause, are discarded, not queued.
            if (ForwardAdvReports)
            {
                lock (AdvRepList)
                {
                    // The duplicate test uses == on byte arrays, which compares references, not
                    // contents. A report is skipped only while a queued entry holds the very same
                    // address array instances. Equal bytes in new arrays are queued, and once the
                    // forwarder dequeues an entry, the same arrays can be queued again.
                    if (!AdvRepList.Exists(d => d.CurrentAddress == CurrentAddress && d.PermanentAddress == PermanentAddress))
                    {
                        AdvRepList.Add(new AdvData
                        {
                            NumReports = NumReports,
                            EventType = EventType,
                            CurrentAddressType = CurrentAddressType,
                            CurrentAddress = CurrentAddress,
                            PermanentAddressType =PermanentAddressType,
                            PermanentAddress = PermanentAddress,
                            Rssi = Rssi,
                            Data = Data
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Handles base scan confirmations. It releases a waiting WaitScanConfirmation and, when
        /// armed, passes the status on to subscribers.
        /// </summary>
        private void ScanEnableCfmEvent(byte Status)
        {
            lock (CfmEvent)
            {
                // If the waiter has already timed out, this late confirmation is swallowed and the
                // flag is cleared, so it cannot release a later wait.
                if (!hasScanTimedOut)
                {
                    CfmEvent.Set();
                }
                hasScanTimedOut = false;
            }
            // Only the first confirmation after CsrBleConnectionScanEnable arms the flag reaches
            // subscribers. Confirmations from command pauses find the flag false.
            if (forwardScanCfmEvent && CsrBleConnectionScanEnableCfm != null)
            {
                CsrBleConnectionScanEnableCfm(Status);
            }
            forwardScanCfmEvent = false;
        }

        /// <summary>
        /// All the command wrappers from here on use this sequence, except
        /// CsrBleConnectionScanEnable. They take the slot and pause scanning, send the base command
        /// only if the pause succeeded, then resume and release. The result is the base command's
        /// result, or false when the pause failed.
        /// </summary>
        public new virtual bool InfoPing()
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.InfoPing();
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool InfoVendor(out char[] VendorName)
        {
            // Out values are given defaults, as the compiler requires, so a caller receives null
            // when the command is never sent.
            bool rslt = CmdProcessingStart();
            VendorName = null;
            if (rslt)
            {
                rslt = base.InfoVendor(out VendorName);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool InfoProduct(out char[] ProductName)
        {
            bool rslt = CmdProcessingStart();
            ProductName = null;
            if (rslt)
            {
                rslt = base.InfoProduct(out ProductName);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool InfoVersion(out byte Mode, out byte Major, out byte Minor, out byte Build)
        {
            // Also called from CheckDongleSupportForCfm during construction. Scanning is still off
            // then, so no pause or confirmation wait happens.
            bool rslt = CmdProcessingStart();
            Mode = 0;
            Major = 0;
            Minor = 0;
            Build = 0;
            if (rslt)
            {
                rslt = base.InfoVersion(out Mode, out Major, out Minor, out Build);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool InfoBoard(out char[] BoardName)
        {
            bool rslt = CmdProcessingStart();
            BoardName = null;
            if (rslt)
            {
                rslt = base.InfoBoard(out BoardName);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool InfoReadUniqueId(out byte[] Id)
        {
            bool rslt = CmdProcessingStart();
            Id = null;
            if (rslt)
            {
                rslt = base.InfoReadUniqueId(out Id);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool InfoWriteUniqueId(byte[] Id, out byte result)
        {
            // The result byte stays 0 when the scan pause fails. Only the returned bool tells that
            // case apart from a sent command.
            bool rslt = CmdProcessingStart();
            result = 0;
            if (rslt)
            {
                rslt = base.InfoWriteUniqueId(Id, out result);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool InfoName(out char[] Name)
        {
            bool rslt = CmdProcessingStart();
            Name = null;
            if (rslt)
            {
                rslt = base.InfoName(out Name);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool InfoProtocolVersion(out byte Nautilus, out byte Major, out byte Minor)
        {
            bool rslt = CmdProcessingStart();
            Nautilus = 0;
            Major = 0;
            Minor = 0;
            if (rslt)
            {
                rslt = base.InfoProtocolVersion(out Nautilus, out Major, out Minor);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool BtControlGetDeviceStatus(out byte result)
        {
            bool rslt = CmdProcessingStart();
            result = 0;
            if (rslt)
            {
                rslt = base.BtControlGetDeviceStatus(out result);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool BtControlGetLinkStatus(out byte Connected, out byte LinkQuality)
        {
            bool rslt = CmdProcessingStart();
            Connected = 0;
            LinkQuality = 0;
            if (rslt)
            {
                rslt = base.BtControlGetLinkStatus(out Connected, out LinkQuality);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool BtControlGetBdAddr(out byte[] BdAddr)
        {
            bool rslt = CmdProcessingStart();
            BdAddr = null;
            if (rslt)
            {
                rslt = base.BtControlGetBdAddr(out BdAddr);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool BtControlStartPairing(byte Type, byte[] BdAddr, out byte result)
        {
            // The scan is resumed as soon as the base call returns. Anything the dongle does
            // afterwards in response to the request happens with scanning running again.
            bool rslt = CmdProcessingStart();
            result = 0;
            if (rslt)
            {
                rslt = base.BtControlStartPairing(Type, BdAddr, out result);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool BtControlCancelPairing(out byte result)
        {
            bool rslt = CmdProcessingStart();
            result = 0;
            if (rslt)
            {
                rslt = base.BtControlCancelPairing(out result);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool BtControlClearPairings(out byte result)
        {
            bool rslt = CmdProcessingStart();
            result = 0;
            if (rslt)
            {
                rslt = base.BtControlClearPairings(out result);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool BtControlIsPaired(out byte result, out UInt32 Serial, out byte[] BdAddr)
        {
            bool rslt = CmdProcessingStart();
            result = 0;
            Serial = 0;
            BdAddr = null;
            if (rslt)
            {
                rslt = base.BtControlIsPaired(out result, out Serial, out BdAddr);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool BtControlConnect(out byte result)
        {
            bool rslt = CmdProcessingStart();
            result = 0;
            if (rslt)
            {
                rslt = base.BtControlConnect(out result);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool BtControlDisconnect()
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.BtControlDisconnect();
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool BtControlDfu(out byte result)
        {
            // Follows the same pause-and-resume path. With scanning on, it waits for two
            // confirmations in addition to the command.
            bool rslt = CmdProcessingStart();
            result = 0;
            if (rslt)
            {
                rslt = base.BtControlDfu(out result);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool BtControlReadLocalOOBData()
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.BtControlReadLocalOOBData();
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool BtControlWriteRemoteOOBData(byte[] HashC, byte[] RandomizerR)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.BtControlWriteRemoteOOBData(HashC, RandomizerR);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool BtControlDut()
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.BtControlDut();
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool BtControlWriteRemoteSerialNumber(UInt32 SerialNumber)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.BtControlWriteRemoteSerialNumber(SerialNumber);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool BtControlSilent(byte Silence, out byte result)
        {
            bool rslt = CmdProcessingStart();
            result = 0;
            if (rslt)
            {
                rslt = base.BtControlSilent(Silence, out result);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool BtControlDebugControl(UInt16 DebugLevel, out byte result)
        {
            bool rslt = CmdProcessingStart();
            result = 0;
            if (rslt)
            {
                rslt = base.BtControlDebugControl(DebugLevel, out result);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool BtControlTestVector(UInt16 TestVector, out byte result)
        {
            bool rslt = CmdProcessingStart();
            result = 0;
            if (rslt)
            {
                rslt = base.BtControlTestVector(TestVector, out result);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool ApplicationButtonEventFilter(byte Mode, out byte result)
        {
            bool rslt = CmdProcessingStart();
            result = 0;
            if (rslt)
            {
                rslt = base.ApplicationButtonEventFilter(Mode, out result);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool ApplicationCryptoGenerate(byte KeyIndex, byte[] ClientChallenge, byte[] ServerChallenge, out byte[] ClientResponse)
        {
            bool rslt = CmdProcessingStart();
            ClientResponse = null;
            if (rslt)
            {
                rslt = base.ApplicationCryptoGenerate(KeyIndex, ClientChallenge, ServerChallenge, out ClientResponse);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool ApplicationCryptoCompare(byte KeyIndex, byte[] ClientChallenge, byte[] ServerChallenge, byte[] ServerResponse, out byte Matches)
        {
            bool rslt = CmdProcessingStart();
            Matches = 0;
            if (rslt)
            {
                rslt = base.ApplicationCryptoCompare(KeyIndex, ClientChallenge, ServerChallenge, ServerResponse, out Matches);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool ApplicationPsFreeCount(UInt16 Size, out UInt16 FreeCount)
        {
            bool rslt = CmdProcessingStart();
            FreeCount = 0;
            if (rslt)
            {
                rslt = base.ApplicationPsFreeCount(Size, out FreeCount);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool ApplicationPsFlood()
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.ApplicationPsFlood();
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool DebugLoggerCount(out byte Count)
        {
            bool rslt = CmdProcessingStart();
            Count = 0;
            if (rslt)
            {
                rslt = base.DebugLoggerCount(out Count);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool DebugLoggerInfo(byte Id, out char[] Descriptor)
        {
            bool rslt = CmdProcessingStart();
            Descriptor = null;
            if (rslt)
            {
                rslt = base.DebugLoggerInfo(Id, out Descriptor);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool DebugLoggerSourceCount(byte Id, out byte SourceCount)
        {
            bool rslt = CmdProcessingStart();
            SourceCount = 0;
            if (rslt)
            {
                rslt = base.DebugLoggerSourceCount(Id, out SourceCount);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool DebugLoggerSourceInfo(byte Id, byte SourceId, out char[] Descriptor)
        {
            bool rslt = CmdProcessingStart();
            Descriptor = null;
            if (rslt)
            {
                rslt = base.DebugLoggerSourceInfo(Id, SourceId, out Descriptor);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool DebugLoggerTimeResolution(byte Id, out UInt32 TicksPerSecond)
        {
            bool rslt = CmdProcessingStart();
            TicksPerSecond = 0;
            if (rslt)
            {
                rslt = base.DebugLoggerTimeResolution(Id, out TicksPerSecond);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool DebugLoggerReadEntries(byte Id, out byte[] Data, out byte Entries, out byte result)
        {
            // Here the outs are assigned before CmdProcessingStart rather than after. Either order
            // leaves the same defaults when the command is skipped.
            Data = null;
            Entries = 0;
            result = 0;
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.DebugLoggerReadEntries(Id, out Data, out Entries, out result);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool DebugLoggerDeleteEntry(byte Id, out byte result)
        {
            bool rslt = CmdProcessingStart();
            result = 0;
            if (rslt)
            {
                rslt = base.DebugLoggerDeleteEntry(Id, out result);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool DebugLoggerTime(byte Id, out UInt32 Time)
        {
            bool rslt = CmdProcessingStart();
            Time = 0;
            if (rslt)
            {
                rslt = base.DebugLoggerTime(Id, out Time);
                CmdProcessingEnd();
            }
            return rslt;
        }

        // ICsrBleConnection
        public new virtual bool CsrBleConnectionScanEnable(byte Enable)
        {
            // Unlike the other wrappers, this one takes the semaphore even on the dongle event
            // thread, waits up to 5000 ms, and does not use CmdProcessingStart or CmdProcessingEnd
            // because it sets the scan state itself.
            cmdSemaphore.Wait(5000);
            // Forwarding and ScanningActive are cleared for the whole change, so reports arriving
            // meanwhile are dropped.
            ForwardAdvReports = false;
            ScanningActive = false;
            // Arms the next confirmation to be passed on to this class's subscribers.
            forwardScanCfmEvent = true;
            bool rslt = base.CsrBleConnectionScanEnable(Enable);
            // Without firmware confirmations, the code pauses a fixed 500 ms, then raises a status
            // 0 confirmation straight to subscribers. CfmEvent is not set on this path.
            if (!dongleSupportsCfm)
            {
                System.Threading.Thread.Sleep(500);
                CsrBleConnectionScanEnableCfm?.Invoke((byte)0);
            }
            else
            {
                WaitScanConfirmation();
            }
            // Enable 0 leaves scanning and forwarding off, and any non-zero value, for example 1,
            // turns both on. This happens whatever the base call returned.
            ScanningActive = (Enable > 0 ? true : false);
            ForwardAdvReports = ScanningActive;
            // Uses the same guarded release as CmdProcessingEnd, so the count never goes above
            // one.
            if (cmdSemaphore.CurrentCount < maxAllowedCmds)
            {
                cmdSemaphore.Release();
            }
            return rslt;
        }

        public new virtual bool CsrBleConnectionSetScanParametersReq(byte ActiveEnabled, byte RandomOwnAddress, byte WhiteListOnly, UInt16 ScanInterval, UInt16 ScanWindow)
        {
            // Sent while an active scan is paused. CmdProcessingEnd then turns scanning back on
            // with a new base scan-enable call.
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrBleConnectionSetScanParametersReq(ActiveEnabled, RandomOwnAddress, WhiteListOnly, ScanInterval, ScanWindow);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrBleConnectionAddAdvertisingReportFilter(byte AdType, UInt16 Interval, byte[] Pattern, out byte result)
        {
            result = 0;
            // The result is given its default before the pause check, so it reads 0 whenever the
            // filter command is never sent.
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrBleConnectionAddAdvertisingReportFilter(AdType, Interval, Pattern, out result);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrBleConnectionClearAdvertisingReportFilter()
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrBleConnectionClearAdvertisingReportFilter();
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrBleConnectionSetConnectionParametersReq(UInt16 ScanInterval, UInt16 ScanWindow,
            UInt16 ConnIntervalMin, UInt16 ConnIntervalMax, UInt16 ConnLatency, UInt16 SupervisionTimeout,
            UInt16 ConnAttemptTimeout, UInt16 ConnLatencyMax, UInt16 SupervisionTimeoutMin,
            UInt16 SupervisionTimeoutMax, byte OwnAddressType)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrBleConnectionSetConnectionParametersReq(ScanInterval, ScanWindow, ConnIntervalMin,
                    ConnIntervalMax, ConnLatency, SupervisionTimeout, ConnAttemptTimeout, ConnLatencyMax,
                    SupervisionTimeoutMin, SupervisionTimeoutMax, OwnAddressType);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrBleConnectionBleSecurityReq(byte BdAddrType, byte[] BdAddr, byte Security, byte ConnType)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrBleConnectionBleSecurityReq(BdAddrType, BdAddr, Security, ConnType);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrBleConnectionConnectionParametersUpdateRsp(byte AcceptUpdate, byte BdAddrType,
            byte[] BdAddr, UInt16 Id, UInt16 ConnIntervalMin, UInt16 ConnIntervalMax, UInt16 ConnLatency,
            UInt16 SupervisionTimeout)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrBleConnectionConnectionParametersUpdateRsp(AcceptUpdate, BdAddrType, BdAddr, Id,
                    ConnIntervalMin, ConnIntervalMax, ConnLatency, SupervisionTimeout);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrBleConnectionIoCapabilityRsp(byte BdAddrType, byte[] BdAddr, byte IoCapability, byte Mitm,
            byte Bonding, UInt16 KeyDistribution, byte OobData, byte[] OobHashC, byte[] OobRandR)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrBleConnectionIoCapabilityRsp(BdAddrType, BdAddr, IoCapability, Mitm, Bonding,
                    KeyDistribution, OobData, OobHashC, OobRandR);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrBleConnectionConfigureLocalAddrReq(byte AddrType,
            byte BdAddrType, byte[] BdAddr)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrBleConnectionConfigureLocalAddrReq(AddrType, BdAddrType, BdAddr);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrBleConnectionDeleteBonding(byte BdAddrType, byte[] BdAddr, out byte result)
        {
            bool rslt = CmdProcessingStart();
            result = 0;
            if (rslt)
            {
                rslt = base.CsrBleConnectionDeleteBonding(BdAddrType, BdAddr, out result);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrBleConnectionConnectionParametersUpdateReq(byte BdAddrType, byte[] BdAddr,
            UInt16 ConnIntervalMin, UInt16 ConnIntervalMax, UInt16 ConnLatency, UInt16 SupervisionTimeout,
            UInt16 ConnEventMin, UInt16 ConnEventMax)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrBleConnectionConnectionParametersUpdateReq(BdAddrType, BdAddr, ConnIntervalMin,
                    ConnIntervalMax, ConnLatency, SupervisionTimeout, ConnEventMin, ConnEventMax);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrBleConnectionConnectionReadRssi(byte BdAddrType, byte[] BdAddr)
        {
            // The wrapper's result only reports whether the request was sent, not the signal
            // strength itself.
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrBleConnectionConnectionReadRssi(BdAddrType, BdAddr);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrBleConnectionGetBdAddr(out byte[] BdAddr)
        {
            bool rslt = CmdProcessingStart();
            BdAddr = null;
            if (rslt)
            {
                rslt = base.CsrBleConnectionGetBdAddr(out BdAddr);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrBleConnectionGetBdAddrFromCid(UInt16 Cid,
            out byte Result, out byte BdAddrType, out byte[] BdAddr)
        {
            bool rslt = CmdProcessingStart();
            BdAddr = null;
            Result = 0;
            BdAddrType = 0;
            if (rslt)
            {
                rslt = base.CsrBleConnectionGetBdAddrFromCid(Cid, out Result, out BdAddrType, out BdAddr);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrBleConnectionGetPublicAddress(byte[] RandomBdAddr,
            out byte Result, out byte[] PublicBdAddr)
        {
            bool rslt = CmdProcessingStart();
            Result = 0;
            PublicBdAddr = null;
            if (rslt)
            {
                rslt = base.CsrBleConnectionGetPublicAddress(RandomBdAddr, out Result, out PublicBdAddr);
                CmdProcessingEnd();
            }
            return rslt;
        }

        // ICsrGattClient
        public new virtual bool CsrGattClientConnect(byte BdAddrType, byte[] BdAddr, byte Type, byte Timeout)
        {
            // GATT requests follow the same pattern, so each one briefly stops an active scan and
            // waits up to eventTimeOut twice for confirmations.
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientConnect(BdAddrType, BdAddr, Type, Timeout);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientDisconnect(UInt16 Cid)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientDisconnect(Cid);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientExchangeMtuReq(UInt16 Cid, UInt16 Mtu)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientExchangeMtuReq(Cid, Mtu);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientDiscoverAllPrimaryServices(UInt16 Cid)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientDiscoverAllPrimaryServices(Cid);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientDiscoverPrimaryServicesByUuid(UInt16 Cid, byte[] Uuid)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientDiscoverPrimaryServicesByUuid(Cid, Uuid);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientFindIncludedServices(UInt16 Cid,
            UInt16 StartHandle, UInt16 EndHandle)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientFindIncludedServices(Cid, StartHandle, EndHandle);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientDiscoverAllCharacteristics(UInt16 Cid, UInt16 StartHandle, UInt16 EndHandle)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientDiscoverAllCharacteristics(Cid, StartHandle, EndHandle);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientDiscoverCharacteristicsByUuid(UInt16 Cid, UInt16 StartHandle, UInt16 EndHandle, byte[] Uuid)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientDiscoverCharacteristicsByUuid(Cid, StartHandle, EndHandle, Uuid);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientDiscoverAllCharacteristicDescriptors(UInt16 Cid, UInt16 StartHandle, UInt16 EndHandle)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientDiscoverAllCharacteristicDescriptors(Cid, StartHandle, EndHandle);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientReadCharacteristic(UInt16 Cid, UInt16 Handle)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientReadCharacteristic(Cid, Handle);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientReadCharacteristicByUuid(UInt16 Cid, UInt16 StartHandle, UInt16 EndHandle, byte[] Uuid)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientReadCharacteristicByUuid(Cid, StartHandle, EndHandle, Uuid);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientReadLongCharacteristic(UInt16 Cid, UInt16 Handle)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientReadLongCharacteristic(Cid, Handle);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientReadMultipleCharacteristic(UInt16 Cid, UInt16[] Handles)
        {
            // The Handles array is passed to the base call as given. The wrapper only adds the
            // slot and the scan pause.
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientReadMultipleCharacteristic(Cid, Handles);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientWriteCharacteristic(UInt16 Cid, UInt16 Handle, byte[] Value)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientWriteCharacteristic(Cid, Handle, Value);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientWriteLongCharacteristic(UInt16 Cid, UInt16 Handle, byte[] Value)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientWriteLongCharacteristic(Cid, Handle, Value);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientWriteWithoutResponse(UInt16 Cid, UInt16 Handle, byte[] Value)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientWriteWithoutResponse(Cid, Handle, Value);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientSignedWriteWithoutResponse(UInt16 Cid, UInt16 Handle, byte[] Value)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientSignedWriteWithoutResponse(Cid, Handle, Value);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientReliableWritePrepare(UInt16 Cid,
            UInt16 Handle, UInt16 Offset, byte[] Value)
        {
            // Each prepare and the later execute are separate wrappers. With scanning on, the scan
            // is paused and resumed once per call, not once for the whole reliable write.
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientReliableWritePrepare(Cid, Handle, Offset, Value);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientReliableWriteExecute(UInt16 Cid, byte Execute)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientReliableWriteExecute(Cid, Execute);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientGetConnections(out byte[] Connections)
        {
            bool rslt = CmdProcessingStart();
            Connections = null;
            if (rslt)
            {
                rslt = base.CsrGattClientGetConnections(out Connections);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientGetCapabilities(out byte MaxConnectionCount, out byte MaxGattRequestCount)
        {
            // Both counts are given defaults of 0 before the pause check, so a caller gets zeros
            // when the request is never sent.
            bool rslt = CmdProcessingStart();
            MaxConnectionCount = 0;
            MaxGattRequestCount = 0;
            if (rslt)
            {
                rslt = base.CsrGattClientGetCapabilities(out MaxConnectionCount, out MaxGattRequestCount);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientReadLongCharacteristicOffset(UInt16 Cid, UInt16 Handle, UInt16 Offset)
        {
            bool rslt = CmdProcessingStart();
            if (rslt)
            {
                rslt = base.CsrGattClientReadLongCharacteristicOffset(Cid, Handle, Offset);
                CmdProcessingEnd();
            }
            return rslt;
        }

        public new virtual bool CsrGattClientIsReady(out UInt16 result)
        {
            bool rslt = CmdProcessingStart();
            result = 0;
            if (rslt)
            {
                rslt = base.CsrGattClientIsReady(out result);
                CmdProcessingEnd();
            }
            return rslt;
        }

        // ICsrLed
        public new virtual bool CsrLedLedConfigure(byte Led, byte Key, byte Value, out byte result)
        {
            // Even an LED change takes the slot. With confirmations supported and scanning on, it
            // can spend up to 1500 ms waiting for the slot plus two waits of 3000 ms each, about
            // 7.5 seconds in total.
            bool rslt = CmdProcessingStart();
            result = 0;
            if (rslt)
            {
                rslt = base.CsrLedLedConfigure(Led, Key, Value, out result);
                CmdProcessingEnd();
            }
            return rslt;
        }
    }
}
