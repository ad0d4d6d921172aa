/*
 * Binds the Java listener type PublisherKit$VideoStatsListener to a .NET interface, so that a Java
 * call to onVideoStats reaches a .NET implementation through the invoker class named in the
 * Register attribute.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Runtime;
using Java.Interop;
using Java.Nio;

namespace OpenTok.Android
{
public partial class PublisherKit
{
    [Register("com/opentok/android/PublisherKit$VideoStatsListener", "", "OpenTok.Android.PublisherKit/IVideoStatsListenerInvoker")]
    public partial interface IVideoStatsListener : global::Android.Runtime.IJavaObject, IDisposable, Java.Interop.IJavaPeerable
    {
        /// <summary>
        /// The JNI signature takes a PublisherKit and a PublisherVideoStats array and returns void;
        /// the connector string names the invoker handler that routes the Java call to
        /// OnVideoStats.
        /// </summary>
        [Register("onVideoStats", "(Lcom/opentok/android/PublisherKit;[Lcom/opentok/android/PublisherKit$PublisherVideoStats;)V", "GetOnVideoStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherVideoStats_Handler:OpenTok.Android.PublisherKit/IVideoStatsListenerInvoker, Syrora.Maui.Vonage.Android")]
        void OnVideoStats(PublisherKit publisher, PublisherVideoStats[] stats);
    }
}
}
