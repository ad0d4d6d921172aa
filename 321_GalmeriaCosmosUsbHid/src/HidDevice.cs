/*
 * Opens a HID device path through Win32 CreateFile, reads the input and output report lengths from
 * the device capabilities and wraps the handle in a FileStream. A background thread started on
 * connect does blocking reads into fresh input reports and passes each one to OnReportReceived, or
 * null on errors and end of stream. When that thread leaves its loop it disposes the stream and
 * sets it to null, and Connected tests only that field. TryToConnect and TryToDisconnect lock on
 * the instance. Disconnect clears the running flag, interrupts the thread and waits on
 * ReadThreadEnd until the thread has released the stream. Writes are synchronous through
 * SendReport, and traffic is logged to a shared DebugLogger.
 */
namespace Galmeria.Cosmos.UsbHid
{
    using Microsoft.Win32.SafeHandles;
    using System;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// HID（USB Human Interface Device）にアクセスするクラス
    /// </summary>
    /// <remarks>
    /// 本クラスによるHIDへの接続はスレッドセーフです。
    /// 複数のスレッドから同時に接続しても安全です。
    /// </remarks>
    [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
    internal class HidDevice : Win32UsbHid
    {
        /// <summary>
        /// ReadThreadプロセスを一時为了停止させる情報を記録するフィールド
        /// </summary>
        private bool ReadThreadRunning;

        /// <summary>
        /// バックグラウンドで動いているReportを取得するスレッド
        /// </summary>
        private Thread ReadThread;

        /// <summary>
        /// ReadThreadが終了したことを通知するイベント
        /// </summary>
        private AutoResetEvent ReadThreadEnd = new AutoResetEvent(false);

        /// <summary>
        /// FileStreamのハンドル。接続完了時に代入される。
        /// </summary>
        private SafeFileHandle FileStreamSafeHandle;

        /// <summary>
        /// 一旦切断した時に、次回の接続に再利用するためのフィールド
        /// </summary>
        private string devicePath;

        /// <summary>
        /// ??? never used
        /// </summary>
        private AutoResetEvent closeWait = new AutoResetEvent(false);

        /// <summary>
        /// Set from HidCaps in Initialize; it sizes every input report created afterwards, and
        /// output reports likewise use outputReportLength.
        /// </summary>
        private int inputReportLength;
        private int outputReportLength;
        /// <summary>
        /// Non-null exactly while connected. Initialize sets it; the read thread clears it on exit,
        /// and a failed Initialize also leaves it null.
        /// </summary>
        private System.IO.FileStream fileStream;

        /// <summary>
        /// Static and shared by every instance; multi-line dumps lock on it so send and receive
        /// traces stay together.
        /// </summary>
        private static DebugLogger DebugLogger = new DebugLogger("C:\\Temp\\HidDeviceLog.txt", false, false);

        public HidDevice(string devicePath)
        {
            this.devicePath = devicePath;
        }

        // read-only property for users who need to check for a connection
        public bool Connected
        {
            get
            {
                // Stays true after a disconnect request until the read thread has disposed the
                // stream.
                return fileStream != null;
            }
        }


        // public property for users to specify delegate function for sent reports
        public HidReportDelegate OnReportSend
        {
            get;
            set;
        }

        // public property for users to specify delegate function for processing of report received
        public HidReportDelegate OnReportReceived
        {
            get;
            set;
        }

        /// <summary>
        /// レポート送信に使う空のレポートを生成します。
        /// </summary>
        /// <returns>新規のレポート</returns>
        /// <exception cref="System.InvalidOperationException">
        /// 未接続の場合に発生
        /// </exception>
        public HidReport CreateOutputReport()
        {
            if (!Connected)
            {
                throw new System.InvalidOperationException("Not connected");
            }
            // Throws when disconnected, whereas CreateInputReport returns null in that case.
            return new HidReport(outputReportLength);
        }

        /// <summary>
        /// レポート受信に使う空のレポートを生成します。
        /// </summary>
        /// <returns>新規のレポート</returns>
        public HidReport CreateInputReport()
        {
            if (!Connected)
            {
                return null;
            }
            return new HidReport(inputReportLength);
        }

        /// <summary>
        /// 指定したレポートを送信します。
        /// </summary>
        /// <param name="report">送信するレポート</param>
        public void SendReport(HidReport report)
        {
            lock (DebugLogger)
            {
                DebugLogger.WriteLine("SendReport: Sending report - Buffer Size = " + report.Buffer.Length + " - Buffer =");
                DebugLogger.WriteByteArray("\t{0}", report.Buffer);
            }

            // Without a stream the report is only logged and skipped. OnReportSend fires only
            // after Write returns, and write exceptions are logged and rethrown.
            if (fileStream != null)
            {
                try
                {
                    fileStream.Write(report.Buffer, 0, report.Buffer.Length);

                    if (OnReportSend != null)
                    {
                        OnReportSend(report);
                    }
                }
                catch (Exception e)
                {
                    DebugLogger.WriteLine("SendReport: Exception! Message = \n\n" + e.Message + "\n\n");
                    throw;
                }
            }
            else
            {
                DebugLogger.WriteLine("SendReport: fileStream = null.");
            }
        }

        /// <summary>
        /// 指定したレポートを非同期に送信します。
        /// </summary>
        /// <param name="report">送信するレポート</param>
        /// <remarks>
        /// 呼び出し元のスレッドをブロックせずに送信処理をバックグラウンドで行います。
        /// これを使う場合は送信完了を呼び出し元で検知してください。
        /// </remarks>
        public async Task SendReportAsync(HidReport report)
        {
            throw new System.NotSupportedException("WARNING: This method does not work - fileStream.WriteAsync seems to work only every 2nd time!!!");
        }

        /// <summary>
        /// レポートを受信し続けるスレッド。
        /// 切断時はスレッドを解放。
        /// </summary>
        /// <remarks>
        /// スレッド中で排他処理が発生する可能性があるため、接続と同時にスレッドを生成し状態に関わらず存続させ、
        /// 切断時は解放する方式をとる。
        /// </remarks>
        private void ReadTaskMethod()
        {
            DebugLogger.WriteLine("ReadTaskMethod: Enter.");
            
            // Ends when the flag is cleared by TryToDisconnect, by end of stream, or by a
            // device-not-connected error. Any other exception reports null and the loop reads
            // again.
            while (ReadThreadRunning)
            {
                //do blocking read here and return it when working
                var report = this.CreateInputReport();
                try
                {
                    // Zero bytes read means end of stream; the loop stops after notifying with
                    // null.
                    if (fileStream.Read(report.Buffer, 0, report.Buffer.Length) == 0)
                    {
                        // End of stream: the device file is gone, handled like ERROR_DEVICE_NOT_CONNECTED.
                        ReadThreadRunning = false;
                        OnReportReceived?.Invoke(null);
                        continue;
                    }
                    OnReportReceived?.Invoke(report);

                    lock (DebugLogger)
                    {
                        DebugLogger.WriteLine("ReadTaskMethod: Report Length = " + report.Buffer.Length + " - Report Received = ");
                        DebugLogger.WriteByteArray("\t{0}", report.Buffer);
                    }
                }
                catch (Exception e)
                {
                    DebugLogger.WriteLine("ReadTaskMethod: Exception! Message = " + e.Message);

                    if (e is System.IO.IOException)
                    {
                        // The low 16 bits of the HRESULT hold the Win32 error code compared here.
                        if ((Marshal.GetHRForException(e) & 0xffff) == 1167)  // ERROR_DEVICE_NOT_CONNECTED
                        {
                            DebugLogger.WriteLine("ReadTaskMethod: IOException. Lost the connection.");
                            ReadThreadRunning = false;
                        }
                    }
                    else if (e is ThreadInterruptedException)
                    {
                        DebugLogger.WriteLine("ReadTaskMethod: Thread interrupted.");
                    }

                    // Every caught exception, including the interrupt on disconnect, reaches the
                    // handler as a null report.
                    OnReportReceived?.Invoke(null);
                }
            }

            // Locks so disposal cannot overlap TryToConnect or TryToDisconnect. ReadThreadEnd is
            // set only after fileStream is null, so a waiter then sees Connected as false.
            lock (this)
            {
                // 一時切断→再接続の場合、fileStreamSafeHandleを残さないとReportを取得し続けることができないため、aliveはfalse
                // FileStreamオブジェクト自身を保存していると、再度Closeで例外が発生するため、保存されているオブジェクト参照を破棄
                fileStream.Dispose();
                fileStream = null;

                ReadThreadEnd.Set();
            }

            DebugLogger.WriteLine("ReadTaskMethod: Exit.");
        }

        #region 接続処理

        /// <summary>
        /// ホストに接続します。
        /// </summary>
        /// <returns>接続が成功した場合はtrue、失敗した場合はfalse</returns>
        public bool TryToConnect()
        {
            // Serializes concurrent connects. Initialize may sleep up to 2 s while this lock is
            // held.
            lock (this)
            {
                DebugLogger.WriteLine("TryToConnect:");

                if (!Connected)
                {
                    DebugLogger.WriteLine("TryToConnect: Opening file stream.");

                    Initialize(devicePath);
                }
            }

            // Read after the lock is released, so a read thread ending at that moment can change
            // the answer.
            return Connected;
        }

        /// <summary>
        /// ホストから切断します。
        /// 切断後は再接続できます。
        /// 完全に解放するには接続情報も含めて解放してください。
        /// </summary>
        public void TryToDisconnect()
        {
            bool disconnected = false;
            lock (this)
            {
                DebugLogger.WriteLine("TryToDisconnect:");

                // Disconnect when connected. 接続している場合は切断
                if (Connected)
                {
                    // Reset first so that an earlier signal cannot release the wait below before
                    // this thread ends.
                    ReadThreadEnd.Reset();
                    ReadThreadRunning = false; // 切断後はReadThreadの停止。

                    DebugLogger.WriteLine("TryToDisconnect: Interrupting the ReadThread.");

                    // Interrupt raises ThreadInterruptedException in the read thread when it
                    // enters a managed wait, sleep or join state.
                    ReadThread.Interrupt();
                    disconnected = true;
                }
            }

            // Waits outside the lock because the read thread needs lock(this) to dispose the
            // stream; waiting inside would deadlock.
            if (disconnected)
            {
                // need to wait for the read task method to wake from read and end the thread 
                DebugLogger.WriteLine("TryToDisconnect: Waiting for the ReadTaskMethod to end.");

                ReadThreadEnd.WaitOne();

                DebugLogger.WriteLine("TryToDisconnect: ReadTaskMethod has ended.");                
            }
        }

        #endregion

        #region 非公開メソッド

        /// <summary>
        /// FileStreamの初期化を行います。
        /// ファイルストリームはスレッドセーフではないため、
        /// 別のスレッドから関連メソッドが実行されないようにしてください。
        /// </summary>
        /// <param name="strPath">各種情報を取得するデバイスへのデバイスパス</param>
        private void Initialize(string strPath)
        {
            // Up to 5 CreateFile attempts with 500 ms between them and no sleep after the last, so
            // at most 4 sleeps (2 s).
            int attempts = 0;
            int numberOfAttempts = 5;
            string lastError = "";

            IntPtr file_handle = IntPtr.Zero;

            DebugLogger.WriteLine("Initialize:");

            while (attempts < numberOfAttempts)
            {
                attempts++;

                // Share mode 0 opens the device exclusively, and FILE_FLAG_OVERLAPPED makes the
                // handle asynchronous.
                file_handle = Win32Helper.CreateFile(
                    strPath,
                    Win32Helper.GENERIC_READ | Win32Helper.GENERIC_WRITE,
                    0,
                    IntPtr.Zero,
                    Win32Helper.OPEN_EXISTING,
                    Win32Helper.FILE_FLAG_OVERLAPPED,
                    IntPtr.Zero);

                if (file_handle != Win32Helper.InvalidHandleValue)
                {
                    break;
                }

                lastError = new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message;

                if (attempts < numberOfAttempts)
                {
                    DebugLogger.WriteLine("Initialize: CreateFile failed. Retrying after 500 ms.");
                }
                else
                {
                    DebugLogger.WriteLine("Initialize: CreateFile failed. Last attempt failed!");
                }
                DebugLogger.WriteLine("Device Path: " + strPath);
                DebugLogger.WriteLine("Error Message: " + lastError);

                if (attempts < numberOfAttempts)
                {
                    System.Threading.Thread.Sleep(500);
                }
            }

            if (file_handle != Win32Helper.InvalidHandleValue && file_handle != System.IntPtr.Zero)
            {
                IntPtr lpData;

                // Report lengths come from the preparsed capability data; the stream and thread
                // are created only if it is obtained.
                if (HidD_GetPreparsedData(file_handle, out lpData))
                {
                    Win32Helper.HidCaps hidCaps;

                    HidP_GetCaps(lpData, out hidCaps);

                    inputReportLength = hidCaps.InputReportByteLength;
                    outputReportLength = hidCaps.OutputReportByteLength;

                    // true gives the SafeFileHandle ownership, so disposing the FileStream closes
                    // the device handle.
                    FileStreamSafeHandle = new SafeFileHandle(file_handle, true);
                    // The buffer size is the input report length, and isAsync follows the handle
                    // (true for the overlapped handle CreateFile opened on Windows).
                    fileStream = new System.IO.FileStream(FileStreamSafeHandle, System.IO.FileAccess.ReadWrite, inputReportLength, FileStreamSafeHandle.IsAsync);

                    // Set before the thread starts so that its loop does not exit at once.
                    ReadThreadRunning = true;
                    
                    ReadThread = new Thread(new ThreadStart(ReadTaskMethod));
                    // A background thread does not keep the process alive at exit.
                    ReadThread.IsBackground = true;
                    ReadThread.Start();
                    
                    // Freed once the needed lengths have been copied out of hidCaps.
                    HidD_FreePreparsedData(ref lpData);
                }
            }
            else
            {
                // When no handle was obtained, any stream is disposed and Connected stays false.
                if (fileStream != null)
                {
                    fileStream.Dispose();
                }

                fileStream = null;
            }
        }

        #endregion
    }
}
