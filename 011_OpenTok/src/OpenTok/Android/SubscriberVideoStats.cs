/*
 * Presents the video counters of a Java SubscriberVideoStats object as managed properties. Each
 * access is a JNI read or write of the live Java field, not a cached copy. Field ids take the form
 * name.signature, resolved on the registered Java class by the shared static _members. Instances
 * come only from wrapping an existing Java reference through the protected constructor.
 */
using System;

using Android.Runtime;

namespace OpenTok.Android {
    partial class SubscriberKit {
        [global::Android.Runtime.RegisterAttribute ("com/opentok/android/SubscriberKit$SubscriberVideoStats", DoNotGenerateAcw=true)]
        public partial class SubscriberVideoStats : global::Java.Lang.Object {
            /// <summary>
            /// A Java double field, hence the D signature and the double getter. Getter and setter
            /// must use the same id string.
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

            [global::Android.Runtime.RegisterAttribute ("videoBytesReceived")]
            public int VideoBytesReceived {
                get {
                    const string __id = "videoBytesReceived.I";
                    return _members.InstanceFields.GetInt32Value (__id, this);
                }
                set {
                    const string __id = "videoBytesReceived.I";
                    _members.InstanceFields.SetValue (__id, this, value);
                }
            }

            /// <summary>
            /// As with the other counters, writing here changes the Java object itself, so any Java
            /// code reading the same stats object sees the new value.
            /// </summary>
            [global::Android.Runtime.RegisterAttribute ("videoPacketsLost")]
            public int VideoPacketsLost {
                get {
                    const string __id = "videoPacketsLost.I";
                    return _members.InstanceFields.GetInt32Value (__id, this);
                }
                set {
                    const string __id = "videoPacketsLost.I";
                    _members.InstanceFields.SetValue (__id, this, value);
                }
            }

            /// <summary>
            /// The id string must repeat the Java field name exactly. A misspelling is only caught
            /// when the property is first accessed.
            /// </summary>
            [global::Android.Runtime.RegisterAttribute ("videoPacketsReceived")]
            public int VideoPacketsReceived {
                get {
                    const string __id = "videoPacketsReceived.I";
                    return _members.InstanceFields.GetInt32Value (__id, this);
                }
                set {
                    const string __id = "videoPacketsReceived.I";
                    _members.InstanceFields.SetValue (__id, this, value);
                }
            }

            /// <summary>
            /// Raw class handle from _members, for internal code that needs the class pointer for
            /// direct JNI calls.
            /// </summary>
            internal static IntPtr class_ref {
                get {
                    return _members.JniPeerType.PeerReference.Handle;
                }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            public override global::Java.Interop.JniPeerMembers JniPeerMembers {
                // The three overrides here all point at the same _members, so the base class
                // resolves members on this nested Java class instead of a parent class.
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
            /// Wraps an existing Java object. transfer decides whether this wrapper takes over the
            /// JNI reference or leaves it with the caller.
            /// </summary>
            protected SubscriberVideoStats (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

            /// <summary>
            /// Created once for the type. The name must match the Java nested class exactly, with $
            /// before the inner name, or every field access fails.
            /// </summary>
            static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/SubscriberKit$SubscriberVideoStats", typeof (SubscriberVideoStats));
        }
    }
}
