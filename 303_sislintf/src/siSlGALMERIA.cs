/*
 * Holds a pointer to a native SiSlGalmeria object that Module1 creates in the constructor and
 * deletes through Dispose, and turns BSTR pointers into managed strings.
 */
using System;
using System.Runtime.InteropServices;

namespace si_sl_intf {
    public partial class SiSlGALMERIA: IDisposable {
#region Constructors and Destructors

        public unsafe SiSlGALMERIA() {
            siSlGalmeria = si_sl_intf.Module1.siSlGalmeriaCreate ();
        }

        /// <summary>
        /// Nulling the pointer after deleting makes a second Dispose call skip the native delete.
        /// </summary>
        private unsafe void OnDestroy() {
            if (siSlGalmeria != null) {
                si_sl_intf.Module1.siSlGalmeriaDelete (siSlGalmeria);
                siSlGalmeria = null;
            }
        }
#endregion

        /// <summary>
        /// A null pointer gives an empty string, not null.
        /// </summary>
        private unsafe String ConvertBSTRToString(char *s) {
            String ret = "";

            if (s != null) {
                IntPtr strPtr = new IntPtr (s);
                ret = Marshal.PtrToStringBSTR (strPtr);
            }

            return ret;
        }
#region IDisposable Methods
        /// <summary>
        /// With disposing false, nothing is released.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                OnDestroy ();
            }
        }

        public void Dispose() {
            Dispose (true);
            GC.SuppressFinalize (this);
        }
#endregion

		private unsafe si_sl_intf.SiSlGalmeria* siSlGalmeria;
	}
}
