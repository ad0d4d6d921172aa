/*
 * Event data for an RTC stats callback. It pairs the subscriber with the report text exactly as
 * Java delivered it, which the invoker has already converted to a managed string. Neither value is
 * parsed, checked or changeable after construction.
 */
using System;

using Android.Runtime;

namespace OpenTok.Android {
    partial class SubscriberKit {
        public class SubscriberRtcStatsReportEventArgs : global::System.EventArgs {

            public SubscriberRtcStatsReportEventArgs (global::OpenTok.Android.SubscriberKit subscriber, string jsonArrayOfReports) { this.subscriber = subscriber;this.jsonArrayOfReports = jsonArrayOfReports; }

            global::OpenTok.Android.SubscriberKit subscriber;
            public global::OpenTok.Android.SubscriberKit Subscriber {
                get { return subscriber; }
            }
            string jsonArrayOfReports;
            public string JsonArrayOfReports {
                get { return jsonArrayOfReports; }
            }
        }
    }
}
