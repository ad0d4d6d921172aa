/*
 * Declares a managed COM interop view of the Windows Background Intelligent Transfer Service
 * (BITS) download API, together with a higher-level download-manager contract. The ComImport
 * interfaces let the runtime call BITS objects through their native vtables. A manager creates or
 * finds jobs, each job holds files and reports state, progress and errors, and a callback
 * interface receives notifications. The enums carry the native numeric constants, so their values
 * pass to and from BITS unchanged. IBitsManager sits above all of this: it takes and returns
 * DownloadJob objects and raises events for errors and completion.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
    #region COM BITS DEFINITIONS

    /// <summary>
    /// Smaller values mean higher priority, so FOREGROUND at 0 outranks LOW at 3.
    /// </summary>
    internal enum BG_JOB_PRIORITY
    {
        BG_JOB_PRIORITY_FOREGROUND = 0,
        BG_JOB_PRIORITY_HIGH = 1,
        BG_JOB_PRIORITY_NORMAL = 2,
        BG_JOB_PRIORITY_LOW = 3
    }

    /// <summary>
    /// With OVERRIDE, the job uses the proxy and bypass lists passed to SetProxySettings; PRECONFIG
    /// uses the system's own settings.
    /// </summary>
    internal enum BG_JOB_PROXY_USAGE
    {
        BG_JOB_PROXY_USAGE_PRECONFIG = 0,
        BG_JOB_PROXY_USAGE_NO_PROXY = 1,
        BG_JOB_PROXY_USAGE_OVERRIDE = 2
    }



    /// <summary>
    /// Every IBackgroundCopyJob method is repeated here with new, in the same order, because the
    /// runtime builds a ComImport interface's vtable only from the members that interface declares.
    /// Without the repeat, SetNotifyCmdLine would take the first slot after IUnknown, and calling
    /// it would reach the native AddFileSet.
    /// </summary>
    [ComImport]
    [Guid("54B50739-686F-45EB-9DFF-D6A9A0FAA9AF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IBackgroundCopyJob2 : IBackgroundCopyJob
    {
        #region IBackgroundCopyJob patch (NOTE no interface inheritance)

        /// <summary>
        /// Slot order is the contract: moving, adding or removing any declaration here shifts every
        /// later method onto the wrong native entry.
        /// </summary>
        new void AddFileSet(uint cFileCount, ref _BG_FILE_INFO pFileSet);

        new void AddFile([MarshalAs(UnmanagedType.LPWStr)] string RemoteUrl, [MarshalAs(UnmanagedType.LPWStr)] string LocalName);

        new void EnumFiles([MarshalAs(UnmanagedType.Interface)] out IEnumBackgroundCopyFiles pEnum);


        new void Suspend();


        new void Resume();


        new void Cancel();


        new void Complete();


        new void GetId(out Guid pVal);


        /// <summary>
        /// This takes an out parameter and is a COM call, so it is an overload distinct from
        /// Object.GetType().
        /// </summary>
        new void GetType(out BG_JOB_TYPE pVal);


        new void GetProgress(out _BG_JOB_PROGRESS pVal);


        new void GetTimes(out _BG_JOB_TIMES pVal);

        new void GetState(out BG_JOB_STATE pVal);


        new void GetError([MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyError ppError);

        /// <summary>
        /// For out strings marshaled as LPWStr, the marshaller copies the native text into a
        /// managed string and frees the native buffer with CoTaskMemFree.
        /// </summary>
        new void GetOwner([MarshalAs(UnmanagedType.LPWStr)] out string pVal);

        new void SetDisplayName([MarshalAs(UnmanagedType.LPWStr)] string Val);

        new void GetDisplayName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);

        new void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string Val);

        new void GetDescription([MarshalAs(UnmanagedType.LPWStr)] out string pVal);

        new void SetPriority(BG_JOB_PRIORITY Val);

        new void GetPriority(out BG_JOB_PRIORITY pVal);

        /// <summary>
        /// The flags enum is marshaled as a four-byte unsigned value, matching the uint parameter
        /// in the base interface, so both declarations pass the same argument to the same slot.
        /// </summary>
        new void SetNotifyFlags(
            [MarshalAs(UnmanagedType.U4)]
            BG_JOB_NOTIFICATION_TYPE Val);

        new void GetNotifyFlags(out uint pVal);

        new void SetNotifyInterface([MarshalAs(UnmanagedType.IUnknown)] object Val);

        new void GetNotifyInterface([MarshalAs(UnmanagedType.IUnknown)] out object pVal);


        new void SetMinimumRetryDelay(uint Seconds);

        new void GetMinimumRetryDelay(out uint Seconds);

        new void SetNoProgressTimeout(uint Seconds);

        new void GetNoProgressTimeout(out uint Seconds);

        new void GetErrorCount(out uint Errors);


        new void SetProxySettings(BG_JOB_PROXY_USAGE ProxyUsage, [MarshalAs(UnmanagedType.LPWStr)] string ProxyList, [MarshalAs(UnmanagedType.LPWStr)] string ProxyBypassList);

        new void GetProxySettings(out BG_JOB_PROXY_USAGE pProxyUsage, [MarshalAs(UnmanagedType.LPWStr)] out string pProxyList, [MarshalAs(UnmanagedType.LPWStr)] out string pProxyBypassList);


        new void TakeOwnership();

        #endregion IBackgroundCopyJob

        #region IBackgroundCopyJob2

        /// <summary>
        /// The second-version methods start here. They follow the three IUnknown slots and the 32
        /// job methods above, so SetNotifyCmdLine is slot 35, counting from zero.
        /// </summary>
        void SetNotifyCmdLine([MarshalAs(UnmanagedType.LPWStr), In] string Program, [MarshalAs(UnmanagedType.LPWStr), In] string Parameters);

        void GetNotifyCmdLine([MarshalAs(UnmanagedType.LPWStr)] out string pProgram, [MarshalAs(UnmanagedType.LPWStr)] out string pParameters);

        void GetReplyProgress(out _BG_JOB_REPLY_PROGRESS pProgress);

        void GetReplyData([Out, In] IntPtr ppBuffer, out UInt64 pLength);

        void SetReplyFileName([MarshalAs(UnmanagedType.LPWStr), In] string ReplyFileName);

        void GetReplyFileName([MarshalAs(UnmanagedType.LPWStr)] out string pReplyFileName);

        void RemoveCredentials(BG_AUTH_TARGET Target, BG_AUTH_SCHEME Scheme);

        #endregion IBackgroundCopyJob2
    }

    /// <summary>
    /// Member order must match the native vtable after IUnknown's three methods;
    /// InterfaceIsIUnknown means no IDispatch slots come in between.
    /// </summary>
    [ComImport]
    [Guid("37668D37-507E-4160-9316-26306D150B12")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IBackgroundCopyJob
    {
        void AddFileSet(uint cFileCount, ref _BG_FILE_INFO pFileSet);
        

        void AddFile([MarshalAs(UnmanagedType.LPWStr)] string RemoteUrl, [MarshalAs(UnmanagedType.LPWStr)] string LocalName);
        

        void EnumFiles([MarshalAs(UnmanagedType.Interface)] out IEnumBackgroundCopyFiles pEnum);
        
        void Suspend();

        void Resume();

        void Cancel();

        void Complete();

        void GetId(out Guid pVal);

        void GetType(out BG_JOB_TYPE pVal);

        void GetProgress(out _BG_JOB_PROGRESS pVal);

        void GetTimes(out _BG_JOB_TIMES pVal);

        void GetState(out BG_JOB_STATE pVal);

        void GetError([MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyError ppError);

        void GetOwner([MarshalAs(UnmanagedType.LPWStr)] out string pVal);

        void SetDisplayName([MarshalAs(UnmanagedType.LPWStr)] string Val);

        void GetDisplayName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);

        void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string Val);

        void GetDescription([MarshalAs(UnmanagedType.LPWStr)] out string pVal);

        void SetPriority(BG_JOB_PRIORITY Val);

        void GetPriority(out BG_JOB_PRIORITY pVal);


        void SetNotifyFlags(uint Val);

        void GetNotifyFlags(out uint pVal);

        void SetNotifyInterface([MarshalAs(UnmanagedType.IUnknown)] object Val);

        void GetNotifyInterface([MarshalAs(UnmanagedType.IUnknown)] out object pVal);

        void SetMinimumRetryDelay(uint Seconds);

        void GetMinimumRetryDelay(out uint Seconds);

        void SetNoProgressTimeout(uint Seconds);

        void GetNoProgressTimeout(out uint Seconds);

        void GetErrorCount(out uint Errors);

        void SetProxySettings(BG_JOB_PROXY_USAGE ProxyUsage, [MarshalAs(UnmanagedType.LPWStr)] string ProxyList, [MarshalAs(UnmanagedType.LPWStr)] string ProxyBypassList);

        void GetProxySettings(out BG_JOB_PROXY_USAGE pProxyUsage, [MarshalAs(UnmanagedType.LPWStr)] out string pProxyList, [MarshalAs(UnmanagedType.LPWStr)] out string pProxyBypassList);

        void TakeOwnership();
    }

    internal enum BG_JOB_TYPE
    {
        BG_JOB_TYPE_DOWNLOAD = 0
    }

    /// <summary>
    /// ERROR and TRANSIENT_ERROR separate a fatal failure from one BITS will retry. A TRANSFERRED
    /// job becomes ACKNOWLEDGED only after Complete is called on it.
    /// </summary>
    internal enum BG_JOB_STATE
    {
        BG_JOB_STATE_QUEUED = 0,
        BG_JOB_STATE_CONNECTING = 1,
        BG_JOB_STATE_TRANSFERRING = 2,
        BG_JOB_STATE_SUSPENDED = 3,
        BG_JOB_STATE_ERROR = 4,
        BG_JOB_STATE_TRANSIENT_ERROR = 5,
        BG_JOB_STATE_TRANSFERRED = 6,
        BG_JOB_STATE_ACKNOWLEDGED = 7,
        BG_JOB_STATE_CANCELLED = 8
    }

    /// <summary>
    /// Numbering starts at 1, so default(BG_AUTH_TARGET), which is 0, matches no named member; the
    /// same holds for BG_AUTH_SCHEME.
    /// </summary>
    public enum BG_AUTH_TARGET
    {
        BG_AUTH_TARGET_SERVER = 1,
        BG_AUTH_TARGET_PROXY = 2
    }

    public enum BG_AUTH_SCHEME
    {
        BG_AUTH_SCHEME_BASIC = 1,
        BG_AUTH_SCHEME_DIGEST = 2,
        BG_AUTH_SCHEME_NTLM = 3,
        BG_AUTH_SCHEME_NEGOTIATE = 4,
        BG_AUTH_SCHEME_PASSPORT = 5
    }

    /// <summary>
    /// The GUID is the interface identifier the runtime passes to QueryInterface, so it must match
    /// the native interface exactly.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("5CE34C0D-0DC9-4C1F-897C-DAA1B78CEE7C")]
    interface IBackgroundCopyManager
    {
        /// <summary>
        /// CreateJob returns both the new job's identifier and the job itself; the identifier can
        /// later be passed to GetJob to reach the same job again.
        /// </summary>
        void CreateJob(
           [MarshalAs(UnmanagedType.LPWStr)] string DisplayName,
           BG_JOB_TYPE Type,
           out Guid pJobId,
           [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyJob ppJob);

        void GetJob(
            ref Guid jobID,
            [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyJob ppJob);

        void EnumJobs(
            uint dwFlags,
            [MarshalAs(UnmanagedType.Interface)] out IEnumBackgroundCopyJobs ppenum);

        /// <summary>
        /// hResult is passed as a raw HRESULT, and LanguageId selects the language of the returned
        /// description.
        /// </summary>
        void GetErrorDescription(
            [MarshalAs(UnmanagedType.Error)] int hResult,
            uint LanguageId,
            [MarshalAs(UnmanagedType.LPWStr)] out string pErrorDescription);
    }

    internal enum BG_ERROR_CONTEXT
    {
        BG_ERROR_CONTEXT_NONE = 0,
        BG_ERROR_CONTEXT_UNKNOWN = 1,
        BG_ERROR_CONTEXT_GENERAL_QUEUE_MANAGER = 2,
        BG_ERROR_CONTEXT_QUEUE_MANAGER_NOTIFICATION = 3,
        BG_ERROR_CONTEXT_LOCAL_FILE = 4,
        BG_ERROR_CONTEXT_REMOTE_FILE = 5,
        BG_ERROR_CONTEXT_GENERAL_TRANSPORT = 6
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("19C613A0-FCB8-4F28-81AE-897C3D078F81")]
    interface IBackgroundCopyError
    {
        /// <summary>
        /// pCode receives the failing HRESULT, and pContext tells which part of the transfer
        /// produced it, using the BG_ERROR_CONTEXT values.
        /// </summary>
        void GetError(
               out BG_ERROR_CONTEXT pContext,
               [MarshalAs(UnmanagedType.Error)] out int pCode);

        /// <summary>
        /// Returns the file that was being transferred when the error occurred, through the
        /// IBackgroundCopyFile interface.
        /// </summary>
        void GetFile(
            [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyFile pVal);

        void GetErrorDescription(
            uint LanguageId,
            [MarshalAs(UnmanagedType.LPWStr)] out string pErrorDescription);

        void GetErrorContextDescription(
            uint LanguageId,
            [MarshalAs(UnmanagedType.LPWStr)] out string pContextDescription);

        void GetProtocol(
            [MarshalAs(UnmanagedType.LPWStr)] out string pProtocol);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("01B7BD23-FB88-4A77-8490-5891D3E4653A")]
    interface IBackgroundCopyFile
    {
        void GetRemoteName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);

        void GetLocalName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);

        void GetProgress(out _BG_FILE_PROGRESS pVal);
    }

    /// <summary>
    /// The managed side implements this interface and hands it to SetNotifyInterface; BITS then
    /// calls these methods for the events chosen with SetNotifyFlags.
    /// </summary>
    [ComImport]
    [Guid("97EA99C7-0186-4AD4-8DF9-C5B4E0ED6B22")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IBackgroundCopyCallback
    {
        void JobTransferred([In, MarshalAs(UnmanagedType.Interface)] IBackgroundCopyJob pJob);

        /// <summary>
        /// pError carries the same details that the job's GetError would return.
        /// </summary>
        void JobError(
            [In, MarshalAs(UnmanagedType.Interface)] IBackgroundCopyJob pJob,
            [In, MarshalAs(UnmanagedType.Interface)] IBackgroundCopyError pError);

        void JobModification(
            [In, MarshalAs(UnmanagedType.Interface)] IBackgroundCopyJob pJob,
            [In] uint dwReserved);
    }

    /// <summary>
    /// Each value is a single bit meant to be combined: TRANSFERRED | ERROR gives 0x0003, which
    /// asks for both callbacks.
    /// </summary>
    [Flags]
    internal enum BG_JOB_NOTIFICATION_TYPE : uint
    {
        BG_NOTIFY_JOB_TRANSFERRED = 0x0001,
        BG_NOTIFY_JOB_ERROR = 0x0002,
        BG_NOTIFY_DISABLE = 0x0004,
        BG_NOTIFY_JOB_MODIFICATION = 0x0008
    }

    #endregion COM BITS DEFINITIONS

    /// <summary>
    /// IBitsManager defines required methods of the background download manager.
    /// </summary>
    public interface IBitsManager
    {
        event EventHandler<DownloadErrorEventArgs> DownloadError;

        event EventHandler<DownloadCompleteEventArgs> DownloadComplete;

        /// <summary>
        /// Each of the four job operations takes a DownloadJob and returns one; the contract does
        /// not fix whether the returned object is the argument itself.
        /// </summary>
        DownloadJob StartNewJob(DownloadJob job);

        DownloadJob ResumeJob(DownloadJob job);

        DownloadJob CancelJob(DownloadJob job);

        DownloadJob UpdateJob(DownloadJob job);

        /// <summary>
        /// Works across all jobs rather than on a single DownloadJob, so it takes no argument and
        /// returns nothing.
        /// </summary>
        void CancelAllJobs();
    }
}
