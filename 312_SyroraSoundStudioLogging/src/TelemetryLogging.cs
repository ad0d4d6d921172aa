/*
 * Holds the process-wide Application Insights client. InitialiseLogging must run first, because
 * Client is null until then. Before that point the loggers skip telemetry, while InitialiseUser
 * and FinaliseLogging would throw NullReferenceException.
 */
namespace Syrora.SoundStudio.Logging
{
    using System;
    using System.Threading;
    
    using Microsoft.ApplicationInsights;
    using Microsoft.ApplicationInsights.DataContracts;
    using Microsoft.ApplicationInsights.Extensibility;
    using Microsoft.ApplicationInsights.WindowsServer.TelemetryChannel;
    
    using Syrora.SoundStudio.Contracts;

    public static class TelemetryLogging
    {
        internal static TelemetryClient Client { get; private set; }

        public static void InitialiseLogging()
        {
            var serverTelemetryChannel = new ServerTelemetryChannel();
            // Buffered items wait at most five seconds before the channel sends them.
            serverTelemetryChannel.MaxTelemetryBufferDelay = TimeSpan.FromSeconds(5);

            TelemetryConfiguration.Active.TelemetryChannel = serverTelemetryChannel;
            TelemetryConfiguration.Active.InstrumentationKey = "<INSTRUMENTATION_KEY>";
            serverTelemetryChannel.Initialize(TelemetryConfiguration.Active);
            
            Client = new TelemetryClient();
            // A fresh GUID for each initialisation, in the hyphenated D format, groups one run's
            // telemetry into a session.
            Client.Context.Session.Id = Guid.NewGuid().ToString("D");
            Client.Context.Device.OperatingSystem = System.Environment.OSVersion.ToString();
            
            Client.Flush();
        }
        
        public static void InitialiseUser(IUserTrackingInfo userInfo)
        {
            // Set on the shared client's context, so telemetry from every logger carries this user
            // id.
            Client.Context.User.Id = userInfo.UserId;
        }

        public static void FinaliseLogging()
        {
            // Flush any remaining information.
            Client.Flush();

            // Allow some time for flushing before shutdown
            Thread.Sleep(500);
        }
    }
}
