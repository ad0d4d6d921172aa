/*
 * Exposes a Java audio-device base class and its four nested types to managed code over JNI, with
 * calls going in both directions. Calls from C# go through each type's static JniPeerMembers,
 * which finds the Java method by name and signature and invokes it on the wrapped handle. Calls
 * from Java into a managed subclass arrive at static n_ methods, reached through the connector
 * name in each Register attribute and cached as delegates in static cb_ fields. AudioBus and
 * AudioSettings are concrete wrappers that forward to Java, BluetoothState and OutputMode wrap
 * Java enums read from static fields, and BaseAudioDevice is abstract, so a subclass must supply
 * the capture and render lifecycle members that Java calls back into.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace OpenTok.Android
{
    // Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']"
    [Register("com/opentok/android/BaseAudioDevice", DoNotGenerateAcw = true)]
    public abstract class BaseAudioDevice : Java.Lang.Object
    {
        // Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.AudioBus']"
        [Register("com/opentok/android/BaseAudioDevice$AudioBus", DoNotGenerateAcw = true)]
        public class AudioBus : Java.Lang.Object
        {
            /// <summary>
            /// Cache for the callback delegates, one per overridable Java method; each stays null
            /// until its Get...Handler runs for the first time, and is reused after that.
            /// </summary>
            static Delegate cb_readRenderData_Ljava_nio_ByteBuffer_I;
            static Delegate cb_readRenderData_Ljava_nio_ShortBuffer_I;
            static Delegate cb_writeCaptureData_Ljava_nio_ByteBuffer_I;
            static Delegate cb_writeCaptureData_Ljava_nio_ShortBuffer_I;

            /// <summary>
            /// Ties the Java class name to this managed type; every field, method and constructor
            /// lookup in AudioBus goes through this shared instance, so the name must match the
            /// Java class exactly or every call fails at lookup.
            /// </summary>
            static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/BaseAudioDevice$AudioBus", typeof (AudioBus));

            /// <summary>
            /// Hides the inherited class_ref so code that asks this type for its Java class gets
            /// this nested class rather than a base class.
            /// </summary>
            internal static new IntPtr class_ref
            {
                get
                {
                    return _members.JniPeerType.PeerReference.Handle;
                }
            }

            /// <summary>
            /// Returns the per-type member table so the runtime's shared invocation code looks up
            /// methods on this class and not on a base class.
            /// </summary>
            public override global::Java.Interop.JniPeerMembers JniPeerMembers
            {
                get { return _members; }
            }

            /// <summary>
            /// The runtime uses the threshold class and type to tell whether an instance is exactly
            /// this wrapper type or a managed subclass of it.
            /// </summary>
            protected override IntPtr ThresholdClass
            {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            protected override Type ThresholdType
            {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// Used when Java already holds the object and the runtime only needs a managed peer
            /// around the existing handle; transfer decides whether that handle is adopted or left
            /// to the caller.
            /// </summary>
            protected AudioBus(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            /// <summary>
            /// Named as the connector in the Register attribute of the ByteBuffer overload of
            /// ReadRenderData; the runtime calls it when a managed subclass overrides that method,
            /// and the returned delegate becomes the native implementation Java invokes.
            /// </summary>
            static Delegate GetReadRenderData_Ljava_nio_ByteBuffer_IHandler()
            {
                // Builds the delegate once and caches it; JNINativeWrapper.CreateDelegate wraps
                // n_ReadRenderData_Ljava_nio_ByteBuffer_I so that exceptions thrown in managed
                // code are handled by the runtime instead of unwinding through native frames.
                if (cb_readRenderData_Ljava_nio_ByteBuffer_I == null)
                    cb_readRenderData_Ljava_nio_ByteBuffer_I = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr, int, int>)n_ReadRenderData_Ljava_nio_ByteBuffer_I);
                return cb_readRenderData_Ljava_nio_ByteBuffer_I;
            }

            /// <summary>
            /// Entry point for Java calling readRenderData with a ByteBuffer; it turns the raw JNI
            /// handles back into managed objects and forwards to the virtual ReadRenderData, so a
            /// C# override answers the Java caller.
            /// </summary>
            static int n_ReadRenderData_Ljava_nio_ByteBuffer_I(IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1)
            {
                // DoNotTransfer because the JNI references for this and the argument belong to the
                // calling Java frame and must not be released here.
                BaseAudioDevice.AudioBus __this = GetObject<BaseAudioDevice.AudioBus>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                Java.Nio.ByteBuffer p0 = GetObject<Java.Nio.ByteBuffer>(native_p0, JniHandleOwnership.DoNotTransfer);
                // The int argument and the int result pass through unchanged between Java and the
                // managed override.
                int __ret = __this.ReadRenderData(p0, p1);
                return __ret;
            }

            // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.AudioBus']/method[@name='readRenderData' and count(parameter)=2 and parameter[1][@type='java.nio.ByteBuffer'] and parameter[2][@type='int']]"
            [Register("readRenderData", "(Ljava/nio/ByteBuffer;I)I", "GetReadRenderData_Ljava_nio_ByteBuffer_IHandler")]
            public virtual unsafe int ReadRenderData(Java.Nio.ByteBuffer p0, int p1)
            {
                // Packs both arguments into a JNI argument array on the stack and invokes the Java
                // method; a null buffer becomes a zero handle, which Java sees as null.
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [2];
                    __args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((Java.Lang.Object) p0).Handle);
                    __args [1] = new JniArgumentValue (p1);
                    // The lookup key is the Java name plus its JNI signature, which is how this
                    // call is kept apart from the ShortBuffer overload of the same name; for a
                    // managed subclass calling base, the invocation reaches the Java body rather
                    // than dispatching back into the override.
                    var __rm = _members.InstanceMethods.InvokeVirtualInt32Method ("readRenderData.(Ljava/nio/ByteBuffer;I)I", this, __args);
                    return __rm;
                } finally {
                    // Keeps the managed buffer wrapper reachable until the Java call has returned,
                    // so its handle cannot be released while Java is still reading it.
                    GC.KeepAlive (p0);
                }
            }

            /// <summary>
            /// Connector for the ShortBuffer overload of ReadRenderData; it follows the same lazy
            /// create-and-cache pattern as the ByteBuffer handler but has its own cache field and
            /// target.
            /// </summary>
            static Delegate GetReadRenderData_Ljava_nio_ShortBuffer_IHandler()
            {
                if (cb_readRenderData_Ljava_nio_ShortBuffer_I == null)
                    cb_readRenderData_Ljava_nio_ShortBuffer_I = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr, int, int>)n_ReadRenderData_Ljava_nio_ShortBuffer_I);
                return cb_readRenderData_Ljava_nio_ShortBuffer_I;
            }

            /// <summary>
            /// Java-side entry for readRenderData with a ShortBuffer; it resolves the peer and
            /// buffer without taking ownership of their handles and returns the override's int
            /// result to Java.
            /// </summary>
            static int n_ReadRenderData_Ljava_nio_ShortBuffer_I(IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1)
            {
                BaseAudioDevice.AudioBus __this = GetObject<BaseAudioDevice.AudioBus>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                Java.Nio.ShortBuffer p0 = GetObject<Java.Nio.ShortBuffer>(native_p0, JniHandleOwnership.DoNotTransfer);
                int __ret = __this.ReadRenderData(p0, p1);
                return __ret;
            }

            // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.AudioBus']/method[@name='readRenderData' and count(parameter)=2 and parameter[1][@type='java.nio.ShortBuffer'] and parameter[2][@type='int']]"
            [Register("readRenderData", "(Ljava/nio/ShortBuffer;I)I", "GetReadRenderData_Ljava_nio_ShortBuffer_IHandler")]
            public virtual unsafe int ReadRenderData(Java.Nio.ShortBuffer p0, int p1)
            {
                // Same call shape as the ByteBuffer overload; only the buffer type and the JNI
                // signature in the lookup key differ.
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [2];
                    __args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((Java.Lang.Object) p0).Handle);
                    __args [1] = new JniArgumentValue (p1);
                    var __rm = _members.InstanceMethods.InvokeVirtualInt32Method ("readRenderData.(Ljava/nio/ShortBuffer;I)I", this, __args);
                    return __rm;
                } finally {
                    GC.KeepAlive (p0);
                }
            }

            /// <summary>
            /// Connector for WriteCaptureData with a ByteBuffer; the delegate is an Action because
            /// the Java method returns void.
            /// </summary>
            static Delegate GetWriteCaptureData_Ljava_nio_ByteBuffer_IHandler()
            {
                if (cb_writeCaptureData_Ljava_nio_ByteBuffer_I == null)
                    cb_writeCaptureData_Ljava_nio_ByteBuffer_I = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr, int>)n_WriteCaptureData_Ljava_nio_ByteBuffer_I);
                return cb_writeCaptureData_Ljava_nio_ByteBuffer_I;
            }

            /// <summary>
            /// Java-side entry for writeCaptureData with a ByteBuffer; there is no result, so any
            /// effect of the managed override lies in what it does with the buffer.
            /// </summary>
            static void n_WriteCaptureData_Ljava_nio_ByteBuffer_I(IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1)
            {
                BaseAudioDevice.AudioBus __this = GetObject<BaseAudioDevice.AudioBus>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                Java.Nio.ByteBuffer p0 = GetObject<Java.Nio.ByteBuffer>(native_p0, JniHandleOwnership.DoNotTransfer);
                __this.WriteCaptureData(p0, p1);
            }

            // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.AudioBus']/method[@name='writeCaptureData' and count(parameter)=2 and parameter[1][@type='java.nio.ByteBuffer'] and parameter[2][@type='int']]"
            [Register("writeCaptureData", "(Ljava/nio/ByteBuffer;I)V", "GetWriteCaptureData_Ljava_nio_ByteBuffer_IHandler")]
            public virtual unsafe void WriteCaptureData(Java.Nio.ByteBuffer p0, int p1)
            {
                // Invokes the void Java writeCaptureData, passing a null buffer as a zero handle,
                // and keeps the wrapper alive for the length of the call.
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [2];
                    __args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((Java.Lang.Object) p0).Handle);
                    __args [1] = new JniArgumentValue (p1);
                    _members.InstanceMethods.InvokeVirtualVoidMethod ("writeCaptureData.(Ljava/nio/ByteBuffer;I)V", this, __args);
                } finally {
                    GC.KeepAlive (p0);
                }
            }

            /// <summary>
            /// Connector for the ShortBuffer overload of WriteCaptureData, cached in its own field
            /// the first time the runtime asks for it.
            /// </summary>
            static Delegate GetWriteCaptureData_Ljava_nio_ShortBuffer_IHandler()
            {
                if (cb_writeCaptureData_Ljava_nio_ShortBuffer_I == null)
                    cb_writeCaptureData_Ljava_nio_ShortBuffer_I = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr, int>)n_WriteCaptureData_Ljava_nio_ShortBuffer_I);
                return cb_writeCaptureData_Ljava_nio_ShortBuffer_I;
            }

            /// <summary>
            /// Java-side entry for writeCaptureData with a ShortBuffer; it resolves both handles
            /// with DoNotTransfer and forwards to the virtual method.
            /// </summary>
            static void n_WriteCaptureData_Ljava_nio_ShortBuffer_I(IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1)
            {
                BaseAudioDevice.AudioBus __this = GetObject<BaseAudioDevice.AudioBus>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                Java.Nio.ShortBuffer p0 = GetObject<Java.Nio.ShortBuffer>(native_p0, JniHandleOwnership.DoNotTransfer);
                __this.WriteCaptureData(p0, p1);
            }

            // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.AudioBus']/method[@name='writeCaptureData' and count(parameter)=2 and parameter[1][@type='java.nio.ShortBuffer'] and parameter[2][@type='int']]"
            [Register("writeCaptureData", "(Ljava/nio/ShortBuffer;I)V", "GetWriteCaptureData_Ljava_nio_ShortBuffer_IHandler")]
            public virtual unsafe void WriteCaptureData(Java.Nio.ShortBuffer p0, int p1)
            {
                // Forwards to the Java ShortBuffer overload; the signature string
                // "(Ljava/nio/ShortBuffer;I)V" picks it among the overloads of writeCaptureData.
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [2];
                    __args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((Java.Lang.Object) p0).Handle);
                    __args [1] = new JniArgumentValue (p1);
                    _members.InstanceMethods.InvokeVirtualVoidMethod ("writeCaptureData.(Ljava/nio/ShortBuffer;I)V", this, __args);
                } finally {
                    GC.KeepAlive (p0);
                }
            }

        }

        // Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.AudioSettings']"
        [Register("com/opentok/android/BaseAudioDevice$AudioSettings", DoNotGenerateAcw = true)]
        public class AudioSettings : Java.Lang.Object
        {
            /// <summary>
            /// Delegate caches for the four accessor callbacks behind NumChannels and SampleRate,
            /// each built on the first request from the runtime.
            /// </summary>
            static Delegate cb_getNumChannels;
            static Delegate cb_setNumChannels_I;
            static Delegate cb_getSampleRate;
            static Delegate cb_setSampleRate_I;

            /// <summary>
            /// Member table for the nested settings class; the constructor and both properties
            /// resolve their Java members through it.
            /// </summary>
            static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/BaseAudioDevice$AudioSettings", typeof (AudioSettings));

            internal static new IntPtr class_ref
            {
                get
                {
                    return _members.JniPeerType.PeerReference.Handle;
                }
            }

            public override global::Java.Interop.JniPeerMembers JniPeerMembers
            {
                get { return _members; }
            }

            protected override IntPtr ThresholdClass
            {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            protected override Type ThresholdType
            {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// Wraps an existing Java settings object; used when a handle comes back from Java, for
            /// example from CaptureSettings or RenderSettings.
            /// </summary>
            protected AudioSettings(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            // Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.AudioSettings']/constructor[@name='BaseAudioDevice.AudioSettings' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
            [Register (".ctor", "(II)V", "")]
            public unsafe AudioSettings (int p0, int p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
            {
                // A nonzero handle here means the Java object already exists, for instance when
                // the construction started on the Java side, so a second Java instance must not be
                // created.
                if (Handle != IntPtr.Zero)
                    return;

                JniArgumentValue* __args = stackalloc JniArgumentValue [2];
                __args [0] = new JniArgumentValue (p0);
                __args [1] = new JniArgumentValue (p1);
                // StartCreateInstance is given the runtime type, so a managed subclass gets a Java
                // object of its own Java class rather than of this one; p0 and p1 go to the Java
                // (II)V constructor in that order.
                var __r = _members.InstanceMethods.StartCreateInstance ("(II)V", this.GetType (), __args);
                // The handle has to be stored before FinishCreateInstance runs the Java
                // constructor, so that callbacks made during construction can find this managed
                // peer; TransferLocalRef makes the wrapper own the reference instead of leaving a
                // local one.
                SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
                // Runs the Java constructor with the same two int arguments on the object that was
                // just allocated.
                _members.InstanceMethods.FinishCreateInstance ("(II)V", this, __args);
            }

            /// <summary>
            /// Connector for getNumChannels, so a managed subclass that overrides NumChannels
            /// answers Java calls to the getter.
            /// </summary>
            static Delegate GetGetNumChannelsHandler()
            {
                if (cb_getNumChannels == null)
                    cb_getNumChannels = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, int>)n_GetNumChannels);
                return cb_getNumChannels;
            }

            /// <summary>
            /// Resolves the managed peer and returns its NumChannels, which for a subclass is the
            /// overriding getter.
            /// </summary>
            static int n_GetNumChannels(IntPtr jnienv, IntPtr native__this)
            {
                BaseAudioDevice.AudioSettings __this = GetObject<BaseAudioDevice.AudioSettings>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return __this.NumChannels;
            }

            /// <summary>
            /// Connector for setNumChannels, paired with the setter of NumChannels.
            /// </summary>
            static Delegate GetSetNumChannels_IHandler()
            {
                if (cb_setNumChannels_I == null)
                    cb_setNumChannels_I = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, int>)n_SetNumChannels_I);
                return cb_setNumChannels_I;
            }

            /// <summary>
            /// Java's setNumChannels lands here and is turned into an assignment to the managed
            /// property, so an overriding setter sees the value.
            /// </summary>
            static void n_SetNumChannels_I(IntPtr jnienv, IntPtr native__this, int p0)
            {
                BaseAudioDevice.AudioSettings __this = GetObject<BaseAudioDevice.AudioSettings>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                __this.NumChannels = p0;
            }

            /// <summary>
            /// The getter and setter each make one JNI call per access; no value is cached on the
            /// managed side, so every read reflects the current Java state.
            /// </summary>
            public virtual unsafe int NumChannels {
                // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.AudioSettings']/method[@name='getNumChannels' and count(parameter)=0]"
                [Register("getNumChannels", "()I", "GetGetNumChannelsHandler")]
                get {
                    var __rm = _members.InstanceMethods.InvokeVirtualInt32Method ("getNumChannels.()I", this, null);
                    return __rm;
                }

                // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.AudioSettings']/method[@name='setNumChannels' and count(parameter)=1 and parameter[1][@type='int']]"
                [Register("setNumChannels", "(I)V", "GetSetNumChannels_IHandler")]
                set {
                    // The single int value is packed as the only JNI argument of setNumChannels.
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    __args [0] = new JniArgumentValue (value);
                    _members.InstanceMethods.InvokeVirtualVoidMethod ("setNumChannels.(I)V", this, __args);
                }
            }

            /// <summary>
            /// Connector for getSampleRate; it works the same way as the NumChannels getter
            /// handler.
            /// </summary>
            static Delegate GetGetSampleRateHandler()
            {
                if (cb_getSampleRate == null)
                    cb_getSampleRate = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, int>)n_GetSampleRate);
                return cb_getSampleRate;
            }

            /// <summary>
            /// Java-side entry for getSampleRate that returns the managed property, so an override
            /// can supply the rate.
            /// </summary>
            static int n_GetSampleRate(IntPtr jnienv, IntPtr native__this)
            {
                BaseAudioDevice.AudioSettings __this = GetObject<BaseAudioDevice.AudioSettings>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                return __this.SampleRate;
            }

            static Delegate GetSetSampleRate_IHandler()
            {
                if (cb_setSampleRate_I == null)
                    cb_setSampleRate_I = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, int>)n_SetSampleRate_I);
                return cb_setSampleRate_I;
            }

            /// <summary>
            /// Java-side entry for setSampleRate; it assigns to the managed SampleRate property so
            /// an overriding setter receives the value.
            /// </summary>
            static void n_SetSampleRate_I(IntPtr jnienv, IntPtr native__this, int p0)
            {
                BaseAudioDevice.AudioSettings __this = GetObject<BaseAudioDevice.AudioSettings>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                __this.SampleRate = p0;
            }

            /// <summary>
            /// Like NumChannels, each access goes across JNI to getSampleRate or setSampleRate;
            /// there is no range check on this side, so whatever int is given is passed to Java as
            /// it is.
            /// </summary>
            public virtual unsafe int SampleRate {
                // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.AudioSettings']/method[@name='getSampleRate' and count(parameter)=0]"
                [Register("getSampleRate", "()I", "GetGetSampleRateHandler")]
                get {
                    var __rm = _members.InstanceMethods.InvokeVirtualInt32Method ("getSampleRate.()I", this, null);
                    return __rm;
                }

                // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.AudioSettings']/method[@name='setSampleRate' and count(parameter)=1 and parameter[1][@type='int']]"
                [Register("setSampleRate", "(I)V", "GetSetSampleRate_IHandler")]
                set {
                    // Packs the new rate as the single argument of setSampleRate.
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    __args [0] = new JniArgumentValue (value);
                    _members.InstanceMethods.InvokeVirtualVoidMethod ("setSampleRate.(I)V", this, __args);
                }
            }

        }

        // Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.BluetoothState']"
        [global::Android.Runtime.Register ("com/opentok/android/BaseAudioDevice$BluetoothState", DoNotGenerateAcw=true)]
        public sealed class BluetoothState : global::Java.Lang.Enum {

        /// <summary>
        /// Member table for the Java enum class; the two constants, valueOf and values are all read
        /// through it.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/BaseAudioDevice$BluetoothState", typeof (BluetoothState));
        internal static new IntPtr class_ref {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        protected override IntPtr ThresholdClass {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Internal constructor, so managed code cannot make new enum values; instances exist only
        /// as wrappers around handles returned by Java.
        /// </summary>
        internal BluetoothState (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.BluetoothState']/field[@name='Connected']"
            [Register ("Connected")]
            public static global::OpenTok.Android.BaseAudioDevice.BluetoothState Connected {
                // Each access reads the static Java field through JNI and wraps the returned local
                // reference, taking ownership of it with TransferLocalRef.
                get {
                    return GetObject<BaseAudioDevice.BluetoothState> (_members.StaticFields.GetObjectValue ("Connected.Lcom/opentok/android/BaseAudioDevice$BluetoothState;").Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.BluetoothState']/field[@name='Disconnected']"
            [Register ("Disconnected")]
            public static global::OpenTok.Android.BaseAudioDevice.BluetoothState Disconnected {
                // Reads the Disconnected constant the same way, with one JNI static-field read on
                // each access.
                get {
                    return GetObject<BaseAudioDevice.BluetoothState> (_members.StaticFields.GetObjectValue ("Disconnected.Lcom/opentok/android/BaseAudioDevice$BluetoothState;").Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.BluetoothState']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
            [Register ("valueOf", "(Ljava/lang/String;)Lcom/opentok/android/BaseAudioDevice$BluetoothState;", "")]
            public static unsafe global::OpenTok.Android.BaseAudioDevice.BluetoothState ValueOf (string p0)
            {
                // The managed string becomes a Java string local reference that is needed only for
                // the length of this call.
                IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewString (p0);
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    __args [0] = new JniArgumentValue (native_p0);
                    // Calls the static Java valueOf; Java enums throw IllegalArgumentException for
                    // a name that matches no constant, and that exception reaches the managed
                    // caller.
                    var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/opentok/android/BaseAudioDevice$BluetoothState;", __args);
                    return GetObject<BaseAudioDevice.BluetoothState> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
                } finally {
                    // Frees the string's local reference in finally, so it is released even when
                    // valueOf throws.
                    global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
                }
            }

            // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.BluetoothState']/method[@name='values' and count(parameter)=0]"
            [Register ("values", "()[Lcom/opentok/android/BaseAudioDevice$BluetoothState;", "")]
            public static unsafe global::OpenTok.Android.BaseAudioDevice.BluetoothState[] Values ()
            {
                // Calls the static values method and turns the returned Java array into a managed
                // array of wrappers; TransferLocalRef lets the conversion release the array's
                // local reference after copying the elements.
                return (global::OpenTok.Android.BaseAudioDevice.BluetoothState[]) global::Android.Runtime.JNIEnv.GetArray (_members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/opentok/android/BaseAudioDevice$BluetoothState;", null).Handle, JniHandleOwnership.TransferLocalRef, typeof (global::OpenTok.Android.BaseAudioDevice.BluetoothState));
            }

        }

        // Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.OutputMode']"
        [global::Android.Runtime.Register ("com/opentok/android/BaseAudioDevice$OutputMode", DoNotGenerateAcw=true)]
        public sealed class OutputMode : global::Java.Lang.Enum {

        /// <summary>
        /// Member table for the output-mode enum class, used in the same way as the table in
        /// BluetoothState.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/BaseAudioDevice$OutputMode", typeof (OutputMode));
        internal static new IntPtr class_ref {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        protected override IntPtr ThresholdClass {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Internal so that output modes cannot be constructed from managed code, only obtained
        /// from Java.
        /// </summary>
        internal OutputMode (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.OutputMode']/field[@name='Handset']"
            [Register ("Handset")]
            public static global::OpenTok.Android.BaseAudioDevice.OutputMode Handset {
                get {
                    // Reads the Java static field Handset on every access and wraps the returned
                    // reference with ownership transferred.
                    return GetObject<BaseAudioDevice.OutputMode> (_members.StaticFields.GetObjectValue ("Handset.Lcom/opentok/android/BaseAudioDevice$OutputMode;").Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            // Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.OutputMode']/field[@name='SpeakerPhone']"
            [Register ("SpeakerPhone")]
            public static global::OpenTok.Android.BaseAudioDevice.OutputMode SpeakerPhone {
                get {
                    // Reads SpeakerPhone through JNI each time; the result can be passed to
                    // SetOutputMode.
                    return GetObject<BaseAudioDevice.OutputMode> (_members.StaticFields.GetObjectValue ("SpeakerPhone.Lcom/opentok/android/BaseAudioDevice$OutputMode;").Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.OutputMode']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
            [Register ("valueOf", "(Ljava/lang/String;)Lcom/opentok/android/BaseAudioDevice$OutputMode;", "")]
            public static unsafe global::OpenTok.Android.BaseAudioDevice.OutputMode ValueOf (string p0)
            {
                // Creates a Java string for the name lookup; valueOf matches it against the Java
                // constant names, such as "Handset" or "SpeakerPhone".
                IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewString (p0);
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    __args [0] = new JniArgumentValue (native_p0);
                    var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/opentok/android/BaseAudioDevice$OutputMode;", __args);
                    return GetObject<BaseAudioDevice.OutputMode> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
                } finally {
                    // Releases the temporary Java string whether or not valueOf succeeded.
                    global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
                }
            }

            // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice.OutputMode']/method[@name='values' and count(parameter)=0]"
            [Register ("values", "()[Lcom/opentok/android/BaseAudioDevice$OutputMode;", "")]
            public static unsafe global::OpenTok.Android.BaseAudioDevice.OutputMode[] Values ()
            {
                // Returns every constant of the Java enum as a managed array, in the order Java's
                // values method gives them.
                return (global::OpenTok.Android.BaseAudioDevice.OutputMode[]) global::Android.Runtime.JNIEnv.GetArray (_members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/opentok/android/BaseAudioDevice$OutputMode;", null).Handle, JniHandleOwnership.TransferLocalRef, typeof (global::OpenTok.Android.BaseAudioDevice.OutputMode));
            }

        }
        /// <summary>
        /// Member table for the outer abstract class; every forwarding call and both constructors
        /// below use it.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/BaseAudioDevice", typeof (BaseAudioDevice));
        internal static new IntPtr class_ref {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        protected override IntPtr ThresholdClass {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Lets the runtime wrap an existing Java audio device, such as when Java hands one to
        /// managed code, without creating a new Java object.
        /// </summary>
        protected BaseAudioDevice (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        // Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/constructor[@name='BaseAudioDevice' and count(parameter)=0]"
        [Register (".ctor", "()V", "")]
        public unsafe BaseAudioDevice () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // Skips Java allocation when a handle is already present, which happens when Java
            // started constructing the object and the runtime is attaching this managed peer.
            if (Handle != IntPtr.Zero)
                return;

            // Passing the runtime type means the Java object created here is of the subclass's own
            // Java class, so Java calls to the abstract methods can reach the C# overrides.
            var __r = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
            // The handle is set before the Java constructor runs so that any call back into
            // managed code during construction finds this object.
            SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
            // Runs the Java no-argument constructor on the newly allocated instance, after the
            // handle has been set.
            _members.InstanceMethods.FinishCreateInstance ("()V", this, null);
        }

        /// <summary>
        /// Cached delegate for the getCaptureSettings callback; it stays null until the runtime
        /// asks for the connector.
        /// </summary>
        static Delegate cb_getCaptureSettings;

        static Delegate GetGetCaptureSettingsHandler()
        {
            if (cb_getCaptureSettings == null)
                cb_getCaptureSettings = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>)n_GetCaptureSettings);
            return cb_getCaptureSettings;
        }

        /// <summary>
        /// Java-side entry for getCaptureSettings; it resolves the managed device and reads its
        /// abstract CaptureSettings property.
        /// </summary>
        static IntPtr n_GetCaptureSettings(IntPtr jnienv, IntPtr native__this)
        {
            BaseAudioDevice __this = GetObject<BaseAudioDevice>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Turns the returned managed settings object into a fresh JNI local reference that
            // Java receives as the method's result.
            return JNIEnv.ToLocalJniHandle(__this.CaptureSettings);
        }

        /// <summary>
        /// Abstract, so every subclass must say which settings capture uses; Java reads them
        /// through n_GetCaptureSettings.
        /// </summary>
        public abstract BaseAudioDevice.AudioSettings CaptureSettings {
            // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='getCaptureSettings' and count(parameter)=0]"
            [Register("getCaptureSettings", "()Lcom/opentok/android/BaseAudioDevice$AudioSettings;", "GetGetCaptureSettingsHandler")] get;
        }

        /// <summary>
        /// Delegate cache for the estimated-capture-delay callback.
        /// </summary>
        static Delegate cb_getEstimatedCaptureDelay;

        static Delegate GetGetEstimatedCaptureDelayHandler()
        {
            if (cb_getEstimatedCaptureDelay == null)
                cb_getEstimatedCaptureDelay = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, int>)n_GetEstimatedCaptureDelay);
            return cb_getEstimatedCaptureDelay;
        }

        static int n_GetEstimatedCaptureDelay(IntPtr jnienv, IntPtr native__this)
        {
            BaseAudioDevice __this = GetObject<BaseAudioDevice>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Returns the subclass's EstimatedCaptureDelay straight to Java as an int with no
            // conversion, so its unit is whatever the Java side expects.
            return __this.EstimatedCaptureDelay;
        }

        /// <summary>
        /// Abstract with no managed body; Java's getEstimatedCaptureDelay reaches the subclass
        /// getter through the connector.
        /// </summary>
        public abstract int EstimatedCaptureDelay {
            // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='getEstimatedCaptureDelay' and count(parameter)=0]"
            [Register("getEstimatedCaptureDelay", "()I", "GetGetEstimatedCaptureDelayHandler")] get;
        }

        static Delegate cb_getEstimatedRenderDelay;

        static Delegate GetGetEstimatedRenderDelayHandler()
        {
            if (cb_getEstimatedRenderDelay == null)
                cb_getEstimatedRenderDelay = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, int>)n_GetEstimatedRenderDelay);
            return cb_getEstimatedRenderDelay;
        }

        static int n_GetEstimatedRenderDelay(IntPtr jnienv, IntPtr native__this)
        {
            BaseAudioDevice __this = GetObject<BaseAudioDevice>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.EstimatedRenderDelay;
        }

        /// <summary>
        /// Render-side counterpart of EstimatedCaptureDelay; the value goes to Java unchanged
        /// through n_GetEstimatedRenderDelay.
        /// </summary>
        public abstract int EstimatedRenderDelay {
            // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='getEstimatedRenderDelay' and count(parameter)=0]"
            [Register("getEstimatedRenderDelay", "()I", "GetGetEstimatedRenderDelayHandler")] get;
        }

        /// <summary>
        /// Delegate cache for the getRenderSettings callback.
        /// </summary>
        static Delegate cb_getRenderSettings;

        static Delegate GetGetRenderSettingsHandler()
        {
            if (cb_getRenderSettings == null)
                cb_getRenderSettings = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>)n_GetRenderSettings);
            return cb_getRenderSettings;
        }

        static IntPtr n_GetRenderSettings(IntPtr jnienv, IntPtr native__this)
        {
            BaseAudioDevice __this = GetObject<BaseAudioDevice>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Wraps the subclass's RenderSettings result in a new local JNI reference for the Java
            // caller.
            return JNIEnv.ToLocalJniHandle(__this.RenderSettings);
        }

        /// <summary>
        /// Abstract; the subclass supplies the settings used for playback, which Java reads through
        /// n_GetRenderSettings.
        /// </summary>
        public abstract BaseAudioDevice.AudioSettings RenderSettings {
            // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='getRenderSettings' and count(parameter)=0]"
            [Register("getRenderSettings", "()Lcom/opentok/android/BaseAudioDevice$AudioSettings;", "GetGetRenderSettingsHandler")] get;
        }

        /// <summary>
        /// Delegate cache for destroyCapturer, which Java calls through n_DestroyCapturer.
        /// </summary>
        static Delegate cb_destroyCapturer;

        static Delegate GetDestroyCapturerHandler()
        {
            if (cb_destroyCapturer == null)
                cb_destroyCapturer = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, bool>)n_DestroyCapturer);
            return cb_destroyCapturer;
        }

        /// <summary>
        /// Returns the override's bool result to Java as the JNI boolean result of destroyCapturer.
        /// </summary>
        static bool n_DestroyCapturer(IntPtr jnienv, IntPtr native__this)
        {
            BaseAudioDevice __this = GetObject<BaseAudioDevice>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.DestroyCapturer();
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='destroyCapturer' and count(parameter)=0]"
        [Register("destroyCapturer", "()Z", "GetDestroyCapturerHandler")]
        public abstract bool DestroyCapturer();

        /// <summary>
        /// Delegate cache for destroyRenderer, the render-side counterpart of destroyCapturer.
        /// </summary>
        static Delegate cb_destroyRenderer;

        static Delegate GetDestroyRendererHandler()
        {
            if (cb_destroyRenderer == null)
                cb_destroyRenderer = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, bool>)n_DestroyRenderer);
            return cb_destroyRenderer;
        }

        static bool n_DestroyRenderer(IntPtr jnienv, IntPtr native__this)
        {
            BaseAudioDevice __this = GetObject<BaseAudioDevice>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.DestroyRenderer();
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='destroyRenderer' and count(parameter)=0]"
        [Register("destroyRenderer", "()Z", "GetDestroyRendererHandler")]
        public abstract bool DestroyRenderer();

        /// <summary>
        /// Delegate cache for the getAudioBus callback, used only when a subclass overrides
        /// GetAudioBus.
        /// </summary>
        static Delegate cb_getAudioBus;

        static Delegate GetGetAudioBusHandler()
        {
            if (cb_getAudioBus == null)
                cb_getAudioBus = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>)n_GetAudioBus);
            return cb_getAudioBus;
        }

        /// <summary>
        /// Lets Java obtain the bus through a managed override; the result goes back as a new local
        /// reference.
        /// </summary>
        static IntPtr n_GetAudioBus(IntPtr jnienv, IntPtr native__this)
        {
            BaseAudioDevice __this = GetObject<BaseAudioDevice>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Calls the virtual GetAudioBus, which without an override forwards back to the Java
            // base implementation.
            return JNIEnv.ToLocalJniHandle(__this.GetAudioBus());
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='getAudioBus' and count(parameter)=0]"
        [Register("getAudioBus", "()Lcom/opentok/android/BaseAudioDevice$AudioBus;", "GetGetAudioBusHandler")]
        public virtual unsafe BaseAudioDevice.AudioBus GetAudioBus()
        {
            // Calls Java's getAudioBus and wraps the result; a subclass can use this bus to move
            // audio through ReadRenderData and WriteCaptureData.
            return GetObject<BaseAudioDevice.AudioBus>(_members.InstanceMethods.InvokeVirtualObjectMethod("getAudioBus.()Lcom/opentok/android/BaseAudioDevice$AudioBus;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
        }

        /// <summary>
        /// Delegate cache for the getBluetoothState callback.
        /// </summary>
        static Delegate cb_getBluetoothState;

        static Delegate GetGetBluetoothStateHandler()
        {
            if (cb_getBluetoothState == null)
                cb_getBluetoothState = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>)n_GetBluetoothState);
            return cb_getBluetoothState;
        }

        static IntPtr n_GetBluetoothState(IntPtr jnienv, IntPtr native__this)
        {
            BaseAudioDevice __this = GetObject<BaseAudioDevice>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.GetBluetoothState());
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='getBluetoothState' and count(parameter)=0]"
        [Register("getBluetoothState", "()Lcom/opentok/android/BaseAudioDevice$BluetoothState;", "GetGetBluetoothStateHandler")]
        public virtual unsafe BaseAudioDevice.BluetoothState GetBluetoothState()
        {
            // Forwards to Java's getBluetoothState and wraps the returned enum constant, taking
            // ownership of its local reference.
            return GetObject<BaseAudioDevice.BluetoothState>(_members.InstanceMethods.InvokeVirtualObjectMethod("getBluetoothState.()Lcom/opentok/android/BaseAudioDevice$BluetoothState;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
        }

        /// <summary>
        /// Delegate cache for the getOutputMode callback.
        /// </summary>
        static Delegate cb_getOutputMode;

        static Delegate GetGetOutputModeHandler()
        {
            if (cb_getOutputMode == null)
                cb_getOutputMode = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>)n_GetOutputMode);
            return cb_getOutputMode;
        }

        static IntPtr n_GetOutputMode(IntPtr jnienv, IntPtr native__this)
        {
            BaseAudioDevice __this = GetObject<BaseAudioDevice>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.GetOutputMode());
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='getOutputMode' and count(parameter)=0]"
        [Register("getOutputMode", "()Lcom/opentok/android/BaseAudioDevice$OutputMode;", "GetGetOutputModeHandler")]
        public virtual unsafe BaseAudioDevice.OutputMode GetOutputMode()
        {
            // Asks Java for the current output mode and returns it as one of the OutputMode
            // wrappers.
            return GetObject<BaseAudioDevice.OutputMode>(_members.InstanceMethods.InvokeVirtualObjectMethod("getOutputMode.()Lcom/opentok/android/BaseAudioDevice$OutputMode;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
        }

        /// <summary>
        /// Delegate cache for initCapturer; the bool-returning lifecycle callbacks below all use
        /// this same caching pattern.
        /// </summary>
        static Delegate cb_initCapturer;

        static Delegate GetInitCapturerHandler()
        {
            if (cb_initCapturer == null)
                cb_initCapturer = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, bool>)n_InitCapturer);
            return cb_initCapturer;
        }

        /// <summary>
        /// Java's initCapturer lands here and returns the subclass's InitCapturer result as the JNI
        /// boolean.
        /// </summary>
        static bool n_InitCapturer(IntPtr jnienv, IntPtr native__this)
        {
            BaseAudioDevice __this = GetObject<BaseAudioDevice>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.InitCapturer();
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='initCapturer' and count(parameter)=0]"
        [Register("initCapturer", "()Z", "GetInitCapturerHandler")]
        public abstract bool InitCapturer();

        /// <summary>
        /// Delegate cache for initRenderer, the render-side counterpart of initCapturer.
        /// </summary>
        static Delegate cb_initRenderer;

        static Delegate GetInitRendererHandler()
        {
            if (cb_initRenderer == null)
                cb_initRenderer = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, bool>)n_InitRenderer);
            return cb_initRenderer;
        }

        static bool n_InitRenderer(IntPtr jnienv, IntPtr native__this)
        {
            BaseAudioDevice __this = GetObject<BaseAudioDevice>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.InitRenderer();
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='initRenderer' and count(parameter)=0]"
        [Register("initRenderer", "()Z", "GetInitRendererHandler")]
        public abstract bool InitRenderer();

        /// <summary>
        /// Delegate cache for the void onPause callback; it is an Action because Java expects no
        /// result.
        /// </summary>
        static Delegate cb_onPause;

        static Delegate GetOnPauseHandler()
        {
            if (cb_onPause == null)
                cb_onPause = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr>)n_OnPause);
            return cb_onPause;
        }

        /// <summary>
        /// Forwards Java's onPause to the subclass's OnPause; any work to suspend audio belongs in
        /// the override.
        /// </summary>
        static void n_OnPause(IntPtr jnienv, IntPtr native__this)
        {
            BaseAudioDevice __this = GetObject<BaseAudioDevice>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.OnPause();
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='onPause' and count(parameter)=0]"
        [Register("onPause", "()V", "GetOnPauseHandler")]
        public abstract void OnPause();

        /// <summary>
        /// Delegate cache for the void onResume callback.
        /// </summary>
        static Delegate cb_onResume;

        static Delegate GetOnResumeHandler()
        {
            if (cb_onResume == null)
                cb_onResume = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr>)n_OnResume);
            return cb_onResume;
        }

        /// <summary>
        /// Forwards Java's onResume to the subclass, the counterpart of n_OnPause.
        /// </summary>
        static void n_OnResume(IntPtr jnienv, IntPtr native__this)
        {
            BaseAudioDevice __this = GetObject<BaseAudioDevice>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.OnResume();
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='onResume' and count(parameter)=0]"
        [Register("onResume", "()V", "GetOnResumeHandler")]
        public abstract void OnResume();

        /// <summary>
        /// Delegate cache for setOutputMode, whose handler takes the enum argument as a raw JNI
        /// handle.
        /// </summary>
        static Delegate cb_setOutputMode_Lcom_opentok_android_BaseAudioDevice_OutputMode_;

        static Delegate GetSetOutputMode_Lcom_opentok_android_BaseAudioDevice_OutputMode_Handler()
        {
            if (cb_setOutputMode_Lcom_opentok_android_BaseAudioDevice_OutputMode_ == null)
                cb_setOutputMode_Lcom_opentok_android_BaseAudioDevice_OutputMode_ = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr, bool>)n_SetOutputMode_Lcom_opentok_android_BaseAudioDevice_OutputMode_);
            return cb_setOutputMode_Lcom_opentok_android_BaseAudioDevice_OutputMode_;
        }

        /// <summary>
        /// Java-side entry for setOutputMode; it wraps both the device and the enum handle without
        /// taking ownership and returns the override's bool.
        /// </summary>
        static bool n_SetOutputMode_Lcom_opentok_android_BaseAudioDevice_OutputMode_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            BaseAudioDevice __this = GetObject<BaseAudioDevice>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // The enum constant arrives as a handle owned by the Java caller, so DoNotTransfer
            // leaves its reference alone.
            BaseAudioDevice.OutputMode p0 = GetObject<BaseAudioDevice.OutputMode>(native_p0, JniHandleOwnership.DoNotTransfer);
            bool __ret = __this.SetOutputMode(p0);
            return __ret;
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='setOutputMode' and count(parameter)=1 and parameter[1][@type='com.opentok.android.BaseAudioDevice.OutputMode']]"
        [Register("setOutputMode", "(Lcom/opentok/android/BaseAudioDevice$OutputMode;)Z", "GetSetOutputMode_Lcom_opentok_android_BaseAudioDevice_OutputMode_Handler")]
        public virtual unsafe bool SetOutputMode(BaseAudioDevice.OutputMode p0)
        {
            // Sends the mode to Java's setOutputMode, passing null as a zero handle, and keeps the
            // wrapper alive until the call returns.
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((Java.Lang.Object) p0).Handle);
                var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("setOutputMode.(Lcom/opentok/android/BaseAudioDevice$OutputMode;)Z", this, __args);
                return __rm;
            } finally {
                GC.KeepAlive (p0);
            }
        }

        /// <summary>
        /// Delegate cache for startCapturer, which Java calls through n_StartCapturer.
        /// </summary>
        static Delegate cb_startCapturer;

        static Delegate GetStartCapturerHandler()
        {
            if (cb_startCapturer == null)
                cb_startCapturer = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, bool>)n_StartCapturer);
            return cb_startCapturer;
        }

        static bool n_StartCapturer(IntPtr jnienv, IntPtr native__this)
        {
            BaseAudioDevice __this = GetObject<BaseAudioDevice>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // The subclass's StartCapturer result goes back to Java unchanged as the boolean
            // result.
            return __this.StartCapturer();
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='startCapturer' and count(parameter)=0]"
        [Register("startCapturer", "()Z", "GetStartCapturerHandler")]
        public abstract bool StartCapturer();

        /// <summary>
        /// Delegate cache for startRenderer, the render-side counterpart of startCapturer.
        /// </summary>
        static Delegate cb_startRenderer;

        static Delegate GetStartRendererHandler()
        {
            if (cb_startRenderer == null)
                cb_startRenderer = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, bool>)n_StartRenderer);
            return cb_startRenderer;
        }

        static bool n_StartRenderer(IntPtr jnienv, IntPtr native__this)
        {
            BaseAudioDevice __this = GetObject<BaseAudioDevice>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.StartRenderer();
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='startRenderer' and count(parameter)=0]"
        [Register("startRenderer", "()Z", "GetStartRendererHandler")]
        public abstract bool StartRenderer();

        /// <summary>
        /// Delegate cache for stopCapturer, which Java calls through n_StopCapturer.
        /// </summary>
        static Delegate cb_stopCapturer;

        static Delegate GetStopCapturerHandler()
        {
            if (cb_stopCapturer == null)
                cb_stopCapturer = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, bool>)n_StopCapturer);
            return cb_stopCapturer;
        }

        static bool n_StopCapturer(IntPtr jnienv, IntPtr native__this)
        {
            BaseAudioDevice __this = GetObject<BaseAudioDevice>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.StopCapturer();
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='stopCapturer' and count(parameter)=0]"
        [Register("stopCapturer", "()Z", "GetStopCapturerHandler")]
        public abstract bool StopCapturer();

        /// <summary>
        /// Delegate cache for stopRenderer, the last of the lifecycle callbacks.
        /// </summary>
        static Delegate cb_stopRenderer;

        static Delegate GetStopRendererHandler()
        {
            if (cb_stopRenderer == null)
                cb_stopRenderer = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, bool>)n_StopRenderer);
            return cb_stopRenderer;
        }

        /// <summary>
        /// Java-side entry for stopRenderer; it resolves the peer and returns the abstract
        /// StopRenderer result to Java.
        /// </summary>
        static bool n_StopRenderer(IntPtr jnienv, IntPtr native__this)
        {
            BaseAudioDevice __this = GetObject<BaseAudioDevice>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.StopRenderer();
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='BaseAudioDevice']/method[@name='stopRenderer' and count(parameter)=0]"
        [Register("stopRenderer", "()Z", "GetStopRendererHandler")]
        public abstract bool StopRenderer();

    }
}
