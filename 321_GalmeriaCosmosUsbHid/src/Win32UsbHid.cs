namespace Galmeria.Cosmos.UsbHid
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using Microsoft.Win32.SafeHandles;

    /// <summary>
    /// Raw hid.dll entry points; the preparsed-data pointer from HidD_GetPreparsedData must be
    /// passed to HidD_FreePreparsedData once it is no longer needed.
    /// </summary>
    public class Win32UsbHid
	{
		#region DLL_IMPORTS

		//Use a DLLImport statement to declare a reference to the DLL that HID.DLL exports. 

		/// <summary>
		/// Returns the HID GUID used to register for device notifications.
		/// </summary>
		/// <param name="gHid"></param>
		[DllImport("hid.dll", SetLastError = true)]
		public static extern void HidD_GetHidGuid(out Guid gHid);

        /// <summary>
        /// 特定デバイスに関するCapability情報のポインタを取得する。
        /// </summary>
        /// <param name="hFile"></param>
        /// <param name="lpData"></param>
        /// <returns></returns>
        [DllImport("hid.dll", SetLastError = true)]
        public static extern bool HidD_GetPreparsedData(IntPtr hFile, out IntPtr lpData);

        /// <summary>
        /// HidD_GetPreparsedDataで割り当てられたメモリを解放する。
        /// </summary>
        /// <param name="pData"></param>
        /// <returns></returns>
        public static bool HidD_FreePreparsedData(ref IntPtr pData)
        {
            return HidD_FreePreparsedDataCore(pData);
        }

        [DllImport("hid.dll", EntryPoint = "HidD_FreePreparsedData", SetLastError = true)]
        private static extern bool HidD_FreePreparsedDataCore(IntPtr pData);

        /// <summary>
        /// Retrieves a collection of highlevel capabilities 
        /// of the device described in the Preparsed_Data
        /// </summary>
        /// <param name="lpData"></param>
        /// <param name="oCaps"></param>
        /// <returns></returns>
        [DllImport("hid.dll", SetLastError = true)]
        public static extern Int32 HidP_GetCaps(IntPtr lpData, out Win32Helper.HidCaps oCaps);

        #endregion
    }

}
