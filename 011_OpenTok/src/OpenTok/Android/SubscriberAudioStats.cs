/*
 * Presents the audio counters of a Java SubscriberAudioStats object as managed properties. Every
 * getter and setter goes through JNI to the Java object's own field, so no copy is kept on the
 * managed side. Each accessor names its field with an id of the form name.signature. The shared
 * static _members resolves that id on the registered Java class. Instances wrap an existing Java
 * reference through the protected constructor.
 */
using System;

using Android.Runtime;

namespace OpenTok.Android {
    partial class SubscriberKit {
        [global::Android.Runtime.RegisterAttribute ("com/opentok/android/SubscriberKit$SubscriberAudioStats", DoNotGenerateAcw=true)]
        public partial class SubscriberAudioStats : global::Java.Lang.Object {
            /// <summary>
            /// Because every access reads or writes the live Java field, a value set here is seen
            /// by Java code holding the same object, and a value Java changes is seen here.
            /// </summary>
            [global::Android.Runtime.RegisterAttribute ("audioBytesReceived")]
            public int AudioBytesReceived {
                get {
                    const string __id = "audioBytesReceived.I";
                    return _members.InstanceFields.GetInt32Value (__id, this);
                }
                set {
                    const string __id = "audioBytesReceived.I";
                    _members.InstanceFields.SetValue (__id, this, value);
                }
            }

            [global::Android.Runtime.RegisterAttribute ("audioPacketsLost")]
            public int AudioPacketsLost {
                get {
                    const string __id = "audioPacketsLost.I";
                    return _members.InstanceFields.GetInt32Value (__id, this);
                }
                set {
                    const string __id = "audioPacketsLost.I";
                    _members.InstanceFields.SetValue (__id, this, value);
                }
            }

            /// <summary>
            /// The getter and setter must use the same id string, or they would address different
            /// fields.
            /// </summary>
            [global::Android.Runtime.RegisterAttribute ("audioPacketsReceived")]
            public int AudioPacketsReceived {
                get {
                    const string __id = "audioPacketsReceived.I";
                    return _members.InstanceFields.GetInt32Value (__id, this);
                }
                set {
                    const string __id = "audioPacketsReceived.I";
                    _members.InstanceFields.SetValue (__id, this, value);
                }
            }

            /// <summary>
            /// This is the only double field in this class. It therefore uses the D signature and
            /// the double getter, while the three counters above use I.
            /// </summary>
            [global::Android.Runtime.RegisterAttribute ("timeStamp")]
            public double TimeStamp {
                get {
                    const string __id = "timeStamp.D";
                    return _members.InstanceFields.GetDoubleValue (__id, this);
                }
                set {
                    const string __id = "timeStamp.D";
                    _members.InstanceFields.SetValue (__id, this, value);
                }
            }

            /// <summary>
            /// Raw handle of the Java class held by _members, for internal callers that need the
            /// class pointer for direct JNI calls.
            /// </summary>
            internal static IntPtr class_ref {
                get {
                    return _members.JniPeerType.PeerReference.Handle;
                }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            public override global::Java.Interop.JniPeerMembers JniPeerMembers {
                // JniPeerMembers, ThresholdClass and ThresholdType all come from the same
                // _members. As a result, the base Java.Lang.Object resolves members against this
                // nested Java class rather than a base class.
                get { return _members; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override IntPtr ThresholdClass {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// Wraps an existing Java object. The transfer value tells the base class whether this
            /// wrapper takes over the JNI reference or leaves it to the caller.
            /// </summary>
            protected SubscriberAudioStats (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

            /// <summary>
            /// Created once for the type and shared by all instances. The class name must match the
            /// Java nested class exactly, with $ before the inner class name, or every field lookup
            /// fails.
            /// </summary>
            static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/SubscriberKit$SubscriberAudioStats", typeof (SubscriberAudioStats));
        }
    }
}
