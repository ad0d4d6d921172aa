/*
 * Declares structs laid out field by field in declaration order, so they can be marshalled to and
 * from native job and file-transfer structures; field order, types and packing must match the
 * native layout, because fields are copied by position.
 */
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	internal struct _BG_JOB_TIMES
	{
		public _FILETIME CreationTime;
		public _FILETIME ModificationTime;
		public _FILETIME TransferCompletionTime;
	}

#pragma warning disable 649
	/// <summary>
	/// Pack 8 keeps both 64-bit byte counters at 8-byte alignment.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	internal struct _BG_JOB_REPLY_PROGRESS
	{
		public ulong BytesTotal;
		public ulong BytesTransferred;
	}
#pragma warning restore 649

	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	internal struct _BG_FILE_INFO
	{
		/// <summary>
		/// Each name marshals as a pointer to a null-terminated UTF-16 string.
		/// </summary>
		[MarshalAs(UnmanagedType.LPWStr)]
		public string RemoteName;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string LocalName;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	internal struct _BG_FILE_PROGRESS
	{
		public ulong BytesTotal;

		public ulong BytesTransferred;

		public int Completed;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	internal struct _FILETIME
	{
		/// <summary>
		/// The low and high halves together form one 64-bit value, with the high half holding the
		/// upper 32 bits.
		/// </summary>
		public uint dwLowDateTime;

		public uint dwHighDateTime;
	}
}
