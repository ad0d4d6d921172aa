/*
 * Declares COM interop types for the Background Intelligent Transfer Service: a job-progress
 * struct and enumerators over jobs and files. Each interface is imported by its GUID as an
 * IUnknown-based interface. The declared method order must therefore match the native vtable.
 */
using System;
using System.Runtime.InteropServices;

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
    /// <summary>
    /// Job progress as BITS reports it; the 64-bit counters keep their 8-byte alignment.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal struct _BG_JOB_PROGRESS
    {
        /// <summary>
        /// BITS may report an unknown total size here as the all-ones value, so treat the maximum
        /// ulong as unknown rather than as a size.
        /// </summary>
        public ulong BytesTotal;
        public ulong BytesTransferred;
        public uint FilesTotal;
        public uint FilesTransferred;
    }

    [ComImport]
    [Guid("1AF4F612-3B71-466F-8F58-7B6F73AC57AD")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IEnumBackgroundCopyJobs
    {
        /// <summary>
        /// The out parameter holds a single interface, so celt should be 1; a pceltFetched of 0
        /// marks the end of the enumeration.
        /// </summary>
        void Next(uint celt, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyJob rgelt, out uint pceltFetched);
        void Skip(uint celt);
        void Reset();
        void Clone([MarshalAs(UnmanagedType.Interface)] out IEnumBackgroundCopyJobs ppenum);
        void GetCount(out uint puCount);
    }

    [ComImport]
    [Guid("CA51E165-C365-424C-8D41-24AAA4FF3C40")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IEnumBackgroundCopyFiles
    {
        void Next(uint celt, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyFile rgelt, out uint pceltFetched);
        void Skip(uint celt);
        void Reset();
        void Clone([MarshalAs(UnmanagedType.Interface)] out IEnumBackgroundCopyFiles ppenum);
        void GetCount(out uint puCount);
    }
}
