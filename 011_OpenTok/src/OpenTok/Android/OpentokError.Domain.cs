/*
 * Exposes the Java enum OpentokError$Domain to C# as a sealed Java.Lang.Enum subclass whose
 * instances wrap Java enum constants. Each static property and method finds its Java member by a
 * name-plus-signature string in the shared _members table, makes one JNI call, and wraps the
 * returned local reference so the wrapper takes ownership of it. Nothing is cached on the managed
 * side, so every property read goes back to the JVM. Instances come only from the internal handle
 * constructor, which GetObject uses when wrapping references returned from Java, such as the value
 * of OpentokError.ErrorDomain.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace OpenTok.Android
{
    public partial class OpentokError
    {
        /// <summary>
        /// DoNotGenerateAcw tells the build not to emit a Java class for this type, because the
        /// Java enum already exists in the library; the Register name must match that class exactly
        /// or the type cannot be resolved at run time.
        /// </summary>
        [global::Android.Runtime.Register("com/opentok/android/OpentokError$Domain", DoNotGenerateAcw = true)]
        public sealed class Domain : global::Java.Lang.Enum
        {

            /// <summary>
            /// Reads the Java static field PublisherErrorDomain on every get; there is no backing
            /// field here. Java enum constants are singletons, so each read refers to the same Java
            /// object.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.Domain']/field[@name='PublisherErrorDomain']"
            [Register("PublisherErrorDomain")]
            public static global::OpenTok.Android.OpentokError.Domain PublisherErrorDomain
            {
                get
                {
                    // The lookup key is the Java field name, a dot, then the field's JNI type
                    // descriptor. TransferLocalRef hands the local reference from the field read
                    // to the new wrapper, so this code needs no DeleteLocalRef.
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.Domain>(_members.StaticFields.GetObjectValue("PublisherErrorDomain.Lcom/opentok/android/OpentokError$Domain;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Same pattern as PublisherErrorDomain, for the Java field SessionErrorDomain; the
            /// names in Register and in the key string must both keep matching the Java field.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.Domain']/field[@name='SessionErrorDomain']"
            [Register("SessionErrorDomain")]
            public static global::OpenTok.Android.OpentokError.Domain SessionErrorDomain
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.Domain>(_members.StaticFields.GetObjectValue("SessionErrorDomain.Lcom/opentok/android/OpentokError$Domain;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Third and last constant exposed here, read from the Java field SubscriberErrorDomain
            /// on each access; Values() returns these constants in Java declaration order, which
            /// need not match the order in this file.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA generates references to fields of resource types.")]
            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.Domain']/field[@name='SubscriberErrorDomain']"
            [Register("SubscriberErrorDomain")]
            public static global::OpenTok.Android.OpentokError.Domain SubscriberErrorDomain
            {
                get
                {
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.Domain>(_members.StaticFields.GetObjectValue("SubscriberErrorDomain.Lcom/opentok/android/OpentokError$Domain;").Handle, JniHandleOwnership.TransferLocalRef)!;
                }
            }

            /// <summary>
            /// Returns the JNI class handle held by _members; the handle comes from the shared
            /// peer-type lookup and is not a new local reference, so callers must not delete it.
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
            /// Returns the same class handle as class_ref; the base Java.Lang.Object reads these
            /// threshold members, and for this sealed type they always name OpentokError$Domain.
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
            /// Wraps an existing Java reference; the transfer flag decides whether the wrapper
            /// takes over that reference or makes its own. It is internal, so outside code gets
            /// instances only through the static members here.
            /// </summary>
            internal Domain(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.Domain']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA may generate special members")]
            [Register("valueOf", "(Ljava/lang/String;)Lcom/opentok/android/OpentokError$Domain;", "")]
            public static unsafe global::OpenTok.Android.OpentokError.Domain ValueOf(string p0)
            {
                // Converts the managed name into a new Java string local reference; this reference
                // is owned here and must be released, which the finally block does even when
                // valueOf throws.
                IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewString(p0);
                try
                {
                    JniArgumentValue* __args = stackalloc JniArgumentValue[1];
                    __args[0] = new JniArgumentValue(native_p0);
                    // Calls the Java static valueOf(String). Java's Enum.valueOf throws
                    // IllegalArgumentException for a name that matches no constant, and that
                    // exception surfaces through this call instead of a null result.
                    var __rm = _members.StaticMethods.InvokeObjectMethod("valueOf.(Ljava/lang/String;)Lcom/opentok/android/OpentokError$Domain;", __args);
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError.Domain>(__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
                }
                finally
                {
                    // Frees the Java string made above; without this, repeated calls would build
                    // up local references on the current thread until the JNI frame returns.
                    global::Android.Runtime.JNIEnv.DeleteLocalRef(native_p0);
                }
            }

            // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='OpentokError.Domain']/method[@name='values' and count(parameter)=0]"
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "XA may generate special members")]
            [Register("values", "()[Lcom/opentok/android/OpentokError$Domain;", "")]
            public static unsafe global::OpenTok.Android.OpentokError.Domain[]? Values()
            {
                // Calls Java values() and converts the returned Java array into a managed Domain
                // array; TransferLocalRef lets GetArray release the array's local reference after
                // copying. Each call builds a new array.
                return (global::OpenTok.Android.OpentokError.Domain[]?)JNIEnv.GetArray(_members.StaticMethods.InvokeObjectMethod("values.()[Lcom/opentok/android/OpentokError$Domain;", null).Handle, JniHandleOwnership.TransferLocalRef, typeof(global::OpenTok.Android.OpentokError.Domain));
            }

            /// <summary>
            /// Shared per-type member table keyed by the JNI class name; every field read, method
            /// call and class handle in this type goes through it, so the class name string must
            /// match the Register attribute.
            /// </summary>
            static readonly JniPeerMembers _members = new XAPeerMembers("com/opentok/android/OpentokError$Domain", typeof(Domain));
        }
    }
}
