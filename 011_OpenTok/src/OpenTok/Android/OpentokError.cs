/*
 * Wraps the Java class OpentokError, which carries a domain, an error code, a message and an
 * optional exception. Its constructors create the Java object through JNI and attach the handle to
 * this managed peer, while its virtual getters call the Java methods through _members. For each
 * getter a cached delegate and a static n_ function let Java call back into managed code, so a
 * managed subclass that overrides a getter answers Java callers too. The nested Domain and
 * ErrorCode types, declared in the other parts of this partial class, are what ErrorDomain and
 * GetErrorCode return.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace OpenTok.Android
{
    [Register("com/opentok/android/OpentokError", DoNotGenerateAcw = true)]
    public partial class OpentokError : global::Java.Lang.Object
    {
        // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError']/field[@name='errorMessage']"
        [Register("errorMessage")]
        protected string? ErrorMessage
        {
            // Reads the Java instance field errorMessage directly, bypassing getMessage, and turns
            // it into a managed string; GetString takes over and releases the local reference.
            get
            {
                return global::Android.Runtime.JNIEnv.GetString(_members.InstanceFields.GetObjectValue("errorMessage.Ljava/lang/String;", this)!.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
            }
            set
            {
                // The setter makes a Java string, stores it in the field, then deletes its own
                // local reference in the finally block; the field still holds the string, because
                // deleting a local reference does not affect the value a JNI field store keeps.
                IntPtr native_value = global::Android.Runtime.JNIEnv.NewString(value);
                try
                {
                    _members.InstanceFields.SetValue("errorMessage.Ljava/lang/String;", this, new global::Java.Interop.JniObjectReference(native_value));
                }
                finally
                {
                    global::Android.Runtime.JNIEnv.DeleteLocalRef(native_value);
                }
            }
        }

        /// <summary>
        /// JNI class handle for OpentokError, owned by _members and not to be deleted by callers.
        /// </summary>
        internal static IntPtr class_ref
        {
            get
            {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA may generate special members")]
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        public override global::Java.Interop.JniPeerMembers JniPeerMembers
        {
            get { return _members; }
        }

        /// <summary>
        /// Unlike the sealed nested types, this class can be subclassed, so this returns the
        /// OpentokError class handle, not the subclass's; the base Java.Lang.Object compares
        /// against it.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA may generate special members")]
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override IntPtr ThresholdClass
        {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA may generate special members")]
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override global::System.Type ThresholdType
        {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Wraps an existing Java OpentokError; GetObject calls it when a callback or another API
        /// returns one, and subclasses chain to it.
        /// </summary>
        protected OpentokError(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

#pragma warning disable CA1422
        // Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError']/constructor[@name='OpentokError' and count(parameter)=3 and parameter[1][@type='com.opentok.android.OpentokError.Domain'] and parameter[2][@type='int'] and parameter[3][@type='java.lang.Exception']]"
        [Register(".ctor", "(Lcom/opentok/android/OpentokError$Domain;ILjava/lang/Exception;)V", "")]
        public unsafe OpentokError(global::OpenTok.Android.OpentokError.Domain p0, int p1, global::Java.Lang.Exception p2) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // If a handle is already attached by the time the body runs, a Java object already
            // exists for this peer, so no second Java instance is created.
            if (((global::Java.Lang.Object)this).Handle != IntPtr.Zero)
                return;

            const string __id = "(Lcom/opentok/android/OpentokError$Domain;ILjava/lang/Exception;)V";
            try
            {
                JniArgumentValue* __args = stackalloc JniArgumentValue[3];
                // A null managed argument becomes IntPtr.Zero, which Java receives as null; the
                // Java constructor decides whether it accepts that.
                __args[0] = new JniArgumentValue((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object)p0).Handle);
                __args[1] = new JniArgumentValue(p1);
                __args[2] = new JniArgumentValue((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Throwable)p2).Handle);
                // Passing GetType() instead of a fixed type lets a managed subclass create an
                // instance of its own Java counterpart, not a plain OpentokError.
                var __r = _members.InstanceMethods.StartCreateInstance(__id, ((object)this).GetType(), __args);
                // The handle is attached between StartCreateInstance and FinishCreateInstance, so
                // the peer is already linked when the Java constructor runs and calls virtual
                // methods back into managed code.
                SetHandle(__r.Handle, JniHandleOwnership.TransferLocalRef);
                _members.InstanceMethods.FinishCreateInstance(__id, this, __args);
            }
            finally
            {
                // Keeps the managed wrappers of the domain and exception alive until after the JNI
                // calls, so their Java references cannot be finalized while Java is still reading
                // the argument handles.
                global::System.GC.KeepAlive(p0);
                global::System.GC.KeepAlive(p2);
            }
        }
#pragma warning restore CA1422

#pragma warning disable CA1422
        // Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError']/constructor[@name='OpentokError' and count(parameter)=3 and parameter[1][@type='com.opentok.android.OpentokError.Domain'] and parameter[2][@type='int'] and parameter[3][@type='java.lang.String']]"
        [Register(".ctor", "(Lcom/opentok/android/OpentokError$Domain;ILjava/lang/String;)V", "")]
        public unsafe OpentokError(global::OpenTok.Android.OpentokError.Domain p0, int p1, string p2) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (((global::Java.Lang.Object)this).Handle != IntPtr.Zero)
                return;

            // Same creation sequence as the exception overload, with the message turned into a
            // temporary Java string that the finally block frees.
            IntPtr native_p2 = global::Android.Runtime.JNIEnv.NewString(p2);
            const string __id = "(Lcom/opentok/android/OpentokError$Domain;ILjava/lang/String;)V";
            try
            {
                JniArgumentValue* __args = stackalloc JniArgumentValue[3];
                __args[0] = new JniArgumentValue((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object)p0).Handle);
                __args[1] = new JniArgumentValue(p1);
                __args[2] = new JniArgumentValue(native_p2);
                var __r = _members.InstanceMethods.StartCreateInstance(__id, ((object)this).GetType(), __args);
                SetHandle(__r.Handle, JniHandleOwnership.TransferLocalRef);
                _members.InstanceMethods.FinishCreateInstance(__id, this, __args);
            }
            finally
            {
                // Frees the temporary message string; p2 needs no KeepAlive here because Java sees
                // only native_p2, not a managed wrapper.
                global::Android.Runtime.JNIEnv.DeleteLocalRef(native_p2);
                global::System.GC.KeepAlive(p0);
            }
        }
#pragma warning restore CA1422

#pragma warning disable 0169
        /// <summary>
        /// Callback delegate for getErrorDomain, created on the first call to
        /// GetGetErrorDomainHandler and then reused; the Register attribute on ErrorDomain names
        /// that handler so the runtime can bind the Java method to managed code.
        /// </summary>
        static Delegate? cb_getErrorDomain;
		static Delegate GetGetErrorDomainHandler()
		{
			if (cb_getErrorDomain == null)
				cb_getErrorDomain = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_L)n_GetErrorDomain);
			return cb_getErrorDomain;
		}

		static IntPtr n_GetErrorDomain(IntPtr jnienv, IntPtr native__this)
		{
			// Finds the managed peer for the Java object being called; DoNotTransfer because the
			// reference belongs to the Java caller's frame.
			global::OpenTok.Android.OpentokError __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            // Reads the managed ErrorDomain, which may be a subclass override, and returns a new
            // local reference for Java to own.
            return JNIEnv.ToLocalJniHandle(__this.ErrorDomain);
		}
#pragma warning restore 0169

		/// <summary>
		/// Virtual so that a managed subclass can supply the domain; the base getter calls Java
		/// getErrorDomain with virtual dispatch and returns null when Java returns null.
		/// </summary>
		public virtual unsafe global::OpenTok.Android.OpentokError.Domain? ErrorDomain
		{
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError']/method[@name='getErrorDomain' and count(parameter)=0]"
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA may generate special members")]
			[Register("getErrorDomain", "()Lcom/opentok/android/OpentokError$Domain;", "GetGetErrorDomainHandler")]
			get
			{
				const string __id = "getErrorDomain.()Lcom/opentok/android/OpentokError$Domain;";
				try
				{
					// Virtual dispatch here means a Java override of getErrorDomain runs; the n_
					// callback is how a managed override is reached from the Java side.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod(__id, this, null);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.Domain>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
				}
				finally
				{
				}
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Callback delegate for getException, built lazily by GetGetExceptionHandler like the
		/// other handlers in this class.
		/// </summary>
		static Delegate? cb_getException;
		static Delegate GetGetExceptionHandler()
		{
			if (cb_getException == null)
				cb_getException = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_L)n_GetException);
			return cb_getException;
		}

		static IntPtr n_GetException(IntPtr jnienv, IntPtr native__this)
		{
			global::OpenTok.Android.OpentokError __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns the managed Exception property as a new local JNI reference, so a managed
			// override supplies the value Java receives.
			return JNIEnv.ToLocalJniHandle(__this.Exception);
		}
#pragma warning restore 0169

		/// <summary>
		/// Returns the Java exception attached to this error, or null; GetObject wraps it as
		/// Java.Lang.Exception, the return type the Java method declares.
		/// </summary>
		public virtual unsafe global::Java.Lang.Exception? Exception
		{
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError']/method[@name='getException' and count(parameter)=0]"
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA may generate special members")]
			[Register("getException", "()Ljava/lang/Exception;", "GetGetExceptionHandler")]
			get
			{
				const string __id = "getException.()Ljava/lang/Exception;";
				try
				{
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod(__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Java.Lang.Exception>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
				}
				finally
				{
				}
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Callback delegate for getMessage, created on the first handler request and reused
		/// afterwards.
		/// </summary>
		static Delegate? cb_getMessage;
		static Delegate GetGetMessageHandler()
		{
			if (cb_getMessage == null)
				cb_getMessage = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_L)n_GetMessage);
			return cb_getMessage;
		}

		static IntPtr n_GetMessage(IntPtr jnienv, IntPtr native__this)
		{
			global::OpenTok.Android.OpentokError __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            // Turns the managed Message into a new Java string for the caller; a null message is
            // passed to NewString as is.
            return JNIEnv.NewString(__this.Message);
		}
#pragma warning restore 0169

		/// <summary>
		/// Calls Java getMessage, which can give a different result from the protected ErrorMessage
		/// property because that one reads the field directly.
		/// </summary>
		public virtual unsafe string? Message
		{
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError']/method[@name='getMessage' and count(parameter)=0]"
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA may generate special members")]
			[Register("getMessage", "()Ljava/lang/String;", "GetGetMessageHandler")]
			get
			{
				const string __id = "getMessage.()Ljava/lang/String;";
				try
				{
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod(__id, this, null);
					return global::Android.Runtime.JNIEnv.GetString(__rm.Handle, JniHandleOwnership.TransferLocalRef);
				}
				finally
				{
				}
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Callback delegate for getErrorCode, built lazily and cached like the other three
		/// handlers.
		/// </summary>
		static Delegate? cb_getErrorCode;
		static Delegate GetGetErrorCodeHandler()
		{
			if (cb_getErrorCode == null)
				cb_getErrorCode = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_L)n_GetErrorCode);
			return cb_getErrorCode;
		}

		static IntPtr n_GetErrorCode(IntPtr jnienv, IntPtr native__this)
		{
			global::OpenTok.Android.OpentokError __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns the managed GetErrorCode result, which may come from a subclass override, as
			// a local reference for Java.
			return JNIEnv.ToLocalJniHandle(__this.GetErrorCode());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError']/method[@name='getErrorCode' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA may generate special members")]
		[Register("getErrorCode", "()Lcom/opentok/android/OpentokError$ErrorCode;", "GetGetErrorCodeHandler")]
		public virtual unsafe global::OpenTok.Android.OpentokError.ErrorCode? GetErrorCode()
		{
			// Returns the ErrorCode object, not an int; call GetErrorCode on that object to get
			// the number, and ErrorCode.FromTypeCode to map a number back.
			const string __id = "getErrorCode.()Lcom/opentok/android/OpentokError$ErrorCode;";
			try
			{
				// Calls Java getErrorCode with virtual dispatch; a null return becomes a null
				// ErrorCode, which is why the return type is nullable.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod(__id, this, null);
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.ErrorCode>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			finally
			{
			}
		}

		/// <summary>
		/// Member table for OpentokError keyed by its JNI class name; the constructors, field
		/// access and getters above all resolve their Java members through it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers("com/opentok/android/OpentokError", typeof(OpentokError));
	}
}
