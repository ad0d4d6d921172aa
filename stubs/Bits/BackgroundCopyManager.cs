// Stand-in for the Windows Background Intelligent Transfer Service (BITS), a Windows service reached through COM that Mono cannot activate: it downloads a job's files from their URLs to their local paths in the background and calls the job's callback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
    /// <summary>
    /// Takes the place of the BITS coclass: one job queue shared by every instance in the process.
    /// </summary>
    internal class BackgroundCopyManager : IBackgroundCopyManager
    {
        private const int BG_E_NOT_FOUND = unchecked((int)0x80200001);
        private static readonly List<BackgroundCopyJob> jobs = new List<BackgroundCopyJob>();

        internal static void Remove(BackgroundCopyJob job)
        {
            lock (jobs)
            {
                jobs.Remove(job);
            }
        }

        /// <summary>
        /// The job type is ignored and each job lives only in this process's list, unlike BITS,
        /// which keeps the type (GetType here always reports download) and keeps jobs across
        /// processes and restarts.
        /// </summary>
        public void CreateJob(string DisplayName, BG_JOB_TYPE Type, out Guid pJobId, out IBackgroundCopyJob ppJob)
        {
            var job = new BackgroundCopyJob(DisplayName);
            lock (jobs)
            {
                jobs.Add(job);
            }
            pJobId = job.Id;
            ppJob = job;
        }

        public void GetJob(ref Guid jobID, out IBackgroundCopyJob ppJob)
        {
            var id = jobID;
            lock (jobs)
            {
                ppJob = jobs.FirstOrDefault(j => j.Id == id);
            }
            if (ppJob == null)
            {
                throw new COMException("The requested job was not found.", BG_E_NOT_FOUND);
            }
        }

        /// <summary>
        /// dwFlags is ignored and every job in the process is listed, whereas BITS lists only the
        /// caller's own jobs unless BG_JOB_ENUM_ALL_USERS is set.
        /// </summary>
        public void EnumJobs(uint dwFlags, out IEnumBackgroundCopyJobs ppenum)
        {
            lock (jobs)
            {
                ppenum = new JobEnumerator(jobs.ToList());
            }
        }

        public void GetErrorDescription(int hResult, uint LanguageId, out string pErrorDescription)
        {
            // BITS returns the system's message text for the code in the given language; this stub
            // only formats the code, so BG_E_NOT_FOUND gives "Error 0x80200001".
            pErrorDescription = string.Format("Error 0x{0:X8}", hResult);
        }

        private class JobEnumerator : IEnumBackgroundCopyJobs
        {
            private readonly List<BackgroundCopyJob> list;
            private int position;

            public JobEnumerator(List<BackgroundCopyJob> list)
            {
                this.list = list;
            }

            public void Next(uint celt, out IBackgroundCopyJob rgelt, out uint pceltFetched)
            {
                // Hands back at most one job whatever celt asks for, unlike the COM enumerator,
                // which fills up to celt jobs.
                rgelt = position < list.Count ? list[position++] : null;
                pceltFetched = rgelt == null ? 0u : 1u;
            }

            public void Skip(uint celt)
            {
                position += (int)celt;
            }

            public void Reset()
            {
                position = 0;
            }

            public void Clone(out IEnumBackgroundCopyJobs ppenum)
            {
                ppenum = new JobEnumerator(list) { position = position };
            }

            public void GetCount(out uint puCount)
            {
                puCount = (uint)list.Count;
            }
        }
    }

    /// <summary>
    /// One download job: files are fetched one after the other into temporary files beside their
    /// local names, which they take only on Complete, as BITS does.
    /// </summary>
    internal class BackgroundCopyJob : IBackgroundCopyJob
    {
        private const string TempSuffix = ".bits.tmp";
        private readonly List<CopyFile> files = new List<CopyFile>();
        private readonly object sync = new object();
        private string displayName;
        private string description;
        private BG_JOB_STATE state = BG_JOB_STATE.BG_JOB_STATE_SUSPENDED;
        private uint notifyFlags;
        private object notifyInterface;
        private CopyError error;
        private Thread worker;
        private volatile bool stopRequested;

        public BackgroundCopyJob(string displayName)
        {
            Id = Guid.NewGuid();
            this.displayName = displayName;
        }

        public Guid Id { get; }

        public void AddFile(string RemoteUrl, string LocalName)
        {
            lock (sync)
            {
                files.Add(new CopyFile { RemoteName = RemoteUrl, LocalName = LocalName });
            }
        }

        public void Resume()
        {
            lock (sync)
            {
                if (state == BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED || state == BG_JOB_STATE.BG_JOB_STATE_CANCELLED
                    || state == BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED || (worker != null && worker.IsAlive))
                {
                    return;
                }
                state = BG_JOB_STATE.BG_JOB_STATE_QUEUED;
                error = null;
                stopRequested = false;
                worker = new Thread(Transfer) { IsBackground = true, Name = "BITS job " + Id };
                worker.Start();
            }
        }

        public void Suspend()
        {
            StopWorker();
            lock (sync)
            {
                state = BG_JOB_STATE.BG_JOB_STATE_SUSPENDED;
            }
        }

        public void Cancel()
        {
            StopWorker();
            lock (sync)
            {
                state = BG_JOB_STATE.BG_JOB_STATE_CANCELLED;
                foreach (var file in files)
                {
                    File.Delete(file.LocalName + TempSuffix);
                }
            }
            BackgroundCopyManager.Remove(this);
        }

        public void Complete()
        {
            lock (sync)
            {
                foreach (var file in files.Where(f => f.Completed))
                {
                    if (File.Exists(file.LocalName))
                    {
                        File.Delete(file.LocalName);
                    }
                    File.Move(file.LocalName + TempSuffix, file.LocalName);
                }
                state = BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED;
            }
            BackgroundCopyManager.Remove(this);
        }

        public void GetId(out Guid pVal)
        {
            pVal = Id;
        }

        public void GetProgress(out _BG_JOB_PROGRESS pVal)
        {
            lock (sync)
            {
                pVal = new _BG_JOB_PROGRESS
                {
                    BytesTotal = files.Any(f => f.BytesTotal == ulong.MaxValue) ? ulong.MaxValue : (ulong)files.Sum(f => (decimal)f.BytesTotal),
                    BytesTransferred = (ulong)files.Sum(f => (decimal)f.BytesTransferred),
                    FilesTotal = (uint)files.Count,
                    FilesTransferred = (uint)files.Count(f => f.Completed)
                };
            }
        }

        public void GetState(out BG_JOB_STATE pVal)
        {
            pVal = state;
        }

        public void GetError(out IBackgroundCopyError ppError)
        {
            ppError = error;
        }

        public void SetDisplayName(string Val)
        {
            displayName = Val;
        }

        public void GetDisplayName(out string pVal)
        {
            pVal = displayName;
        }

        public void SetDescription(string Val)
        {
            description = Val;
        }

        public void GetDescription(out string pVal)
        {
            pVal = description;
        }

        /// <summary>
        /// The priority is dropped and GetPriority always reports high, whereas BITS stores the
        /// value set (normal by default).
        /// </summary>
        public void SetPriority(BG_JOB_PRIORITY Val)
        {
        }

        public void SetNotifyFlags(uint Val)
        {
            notifyFlags = Val;
        }

        public void GetNotifyFlags(out uint pVal)
        {
            pVal = notifyFlags;
        }

        public void SetNotifyInterface(object Val)
        {
            notifyInterface = Val;
        }

        public void GetNotifyInterface(out object pVal)
        {
            pVal = notifyInterface;
        }

        /// <summary>
        /// The retry delay and no-progress timeout are ignored: BITS retries a transient error by
        /// itself after the delay, but here the transfer thread ends on the error and only another
        /// Resume starts it again.
        /// </summary>
        public void SetMinimumRetryDelay(uint Seconds)
        {
        }

        public void SetNoProgressTimeout(uint Seconds)
        {
        }

        public void AddFileSet(uint cFileCount, ref _BG_FILE_INFO pFileSet) => throw new NotSupportedException();
        public void EnumFiles(out IEnumBackgroundCopyFiles pEnum) => throw new NotSupportedException();
        public void GetType(out BG_JOB_TYPE pVal) => pVal = BG_JOB_TYPE.BG_JOB_TYPE_DOWNLOAD;
        public void GetTimes(out _BG_JOB_TIMES pVal) => throw new NotSupportedException();
        /// <summary>
        /// BITS gives the owner's SID as a string; this stub gives the user name.
        /// </summary>
        public void GetOwner(out string pVal) => pVal = Environment.UserName;
        public void GetPriority(out BG_JOB_PRIORITY pVal) => pVal = BG_JOB_PRIORITY.BG_JOB_PRIORITY_HIGH;
        public void GetMinimumRetryDelay(out uint Seconds) => throw new NotSupportedException();
        public void GetNoProgressTimeout(out uint Seconds) => throw new NotSupportedException();
        /// <summary>
        /// Counts at most one error, the latest, whereas BITS counts each error it has met while
        /// transferring the job.
        /// </summary>
        public void GetErrorCount(out uint Errors) => Errors = error == null ? 0u : 1u;
        public void SetProxySettings(BG_JOB_PROXY_USAGE ProxyUsage, string ProxyList, string ProxyBypassList) => throw new NotSupportedException();
        public void GetProxySettings(out BG_JOB_PROXY_USAGE pProxyUsage, out string pProxyList, out string pProxyBypassList) => throw new NotSupportedException();
        public void TakeOwnership() => throw new NotSupportedException();

        private void StopWorker()
        {
            stopRequested = true;
            var running = worker;
            if (running != null && running != Thread.CurrentThread)
            {
                running.Join();
            }
        }

        private void Transfer()
        {
            state = BG_JOB_STATE.BG_JOB_STATE_CONNECTING;
            foreach (var file in files.Where(f => !f.Completed).ToList())
            {
                try
                {
                    Download(file);
                }
                catch (Exception ex) when (ex is WebException || ex is IOException || ex is UriFormatException)
                {
                    if (stopRequested)
                    {
                        return;
                    }
                    var remoteFailure = ex is WebException webEx && webEx.Response is HttpWebResponse;
                    lock (sync)
                    {
                        error = new CopyError(file, ex, remoteFailure ? BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_REMOTE_FILE : BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_GENERAL_TRANSPORT);
                        state = remoteFailure ? BG_JOB_STATE.BG_JOB_STATE_ERROR : BG_JOB_STATE.BG_JOB_STATE_TRANSIENT_ERROR;
                    }
                    if ((notifyFlags & (uint)BG_JOB_NOTIFICATION_TYPE.BG_NOTIFY_JOB_ERROR) != 0)
                    {
                        Notify(callback => callback.JobError(this, error));
                    }
                    return;
                }
                if (stopRequested)
                {
                    return;
                }
            }
            state = BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED;
            if ((notifyFlags & (uint)BG_JOB_NOTIFICATION_TYPE.BG_NOTIFY_JOB_TRANSFERRED) != 0)
            {
                Notify(callback => callback.JobTransferred(this));
            }
        }

        private void Download(CopyFile file)
        {
            var request = WebRequest.Create(new Uri(file.RemoteName));
            using (var response = request.GetResponse())
            using (var input = response.GetResponseStream())
            using (var output = new FileStream(file.LocalName + TempSuffix, FileMode.Create, FileAccess.Write))
            {
                state = BG_JOB_STATE.BG_JOB_STATE_TRANSFERRING;
                lock (sync)
                {
                    file.BytesTotal = response.ContentLength >= 0 ? (ulong)response.ContentLength : ulong.MaxValue;
                    file.BytesTransferred = 0;
                }
                var buffer = new byte[81920];
                int read;
                while (!stopRequested && (read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    lock (sync)
                    {
                        file.BytesTransferred += (ulong)read;
                    }
                    NotifyModification();
                }
                if (stopRequested)
                {
                    return;
                }
                lock (sync)
                {
                    file.BytesTotal = file.BytesTransferred;
                    file.Completed = true;
                }
                NotifyModification();
            }
        }

        /// <summary>
        /// Calls the job's callback; as with a COM callback, its failure goes back to the service
        /// (here: the trace) and never ends the transfer thread.
        /// </summary>
        private void Notify(Action<IBackgroundCopyCallback> call)
        {
            if (!(notifyInterface is IBackgroundCopyCallback callback))
            {
                return;
            }
            try
            {
                call(callback);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("BITS stand-in: callback failed: " + ex);
            }
        }

        private void NotifyModification()
        {
            if ((notifyFlags & (uint)BG_JOB_NOTIFICATION_TYPE.BG_NOTIFY_JOB_MODIFICATION) != 0)
            {
                Notify(callback => callback.JobModification(this, 0));
            }
        }

        private class CopyFile : IBackgroundCopyFile
        {
            public string RemoteName;
            public string LocalName;
            public ulong BytesTotal = ulong.MaxValue;
            public ulong BytesTransferred;
            public bool Completed;

            public void GetRemoteName(out string pVal) => pVal = RemoteName;
            public void GetLocalName(out string pVal) => pVal = LocalName;
            public void GetProgress(out _BG_FILE_PROGRESS pVal) => pVal = new _BG_FILE_PROGRESS { BytesTotal = BytesTotal, BytesTransferred = BytesTransferred, Completed = Completed ? 1 : 0 };
        }

        private class CopyError : IBackgroundCopyError
        {
            private readonly CopyFile file;
            private readonly Exception exception;
            private readonly BG_ERROR_CONTEXT context;

            public CopyError(CopyFile file, Exception exception, BG_ERROR_CONTEXT context)
            {
                this.file = file;
                this.exception = exception;
                this.context = context;
            }

            public void GetError(out BG_ERROR_CONTEXT pContext, out int pCode)
            {
                pContext = context;
                pCode = exception.HResult;
            }

            public void GetFile(out IBackgroundCopyFile pVal) => pVal = file;
            public void GetErrorDescription(uint LanguageId, out string pErrorDescription) => pErrorDescription = exception.Message;
            public void GetErrorContextDescription(uint LanguageId, out string pContextDescription) => pContextDescription = context.ToString();
            public void GetProtocol(out string pProtocol) => pProtocol = new Uri(file.RemoteName).Scheme;
        }
    }
}
