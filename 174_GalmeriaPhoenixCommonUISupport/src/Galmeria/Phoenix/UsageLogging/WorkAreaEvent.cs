/*
 * A usage-logging event that records display and window geometry: the hardware resolution, the
 * display scale, the Fsw size and whether Fsw is maximized. The named tuple elements are copied
 * into separate read-only int properties.
 */
namespace Galmeria.Phoenix.UsageLogging
{
    using System;

    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.DataDictionary;

    [PhoenixDevelop]
    [AutoListedUsageLoggingEvent]
    [DataDictionary(Type = TypeValues.Event, DataSensitivity = Sensitivity.NonSensitiveData, Service = "Godzilla")]
    public class WorkAreaEvent : UsageLoggingEventBase
    {
        public WorkAreaEvent(
            (int Width, int Height) displayHwResolution,
            double displayScale,
            (int Width, int Height) fswSize,
            bool isFswMaximized)
        {
            // For example, displayHwResolution (1920, 1080) gives DisplayHwResolutionWidth 1920
            // and DisplayHwResolutionHeight 1080.
            this.DisplayHwResolutionWidth = displayHwResolution.Width;
            this.DisplayHwResolutionHeight = displayHwResolution.Height;
            this.DisplayScale = displayScale;
            this.FswWidth = fswSize.Width;
            this.FswHeight = fswSize.Height;
            this.IsFswMaximized = isFswMaximized;
        }

        [DataDictionary(ValidFrom = "25.1")]
        public int DisplayHwResolutionWidth { get; }

        [DataDictionary(ValidFrom = "25.1")]
        public int DisplayHwResolutionHeight { get; }

        [DataDictionary(ValidFrom = "25.1")]
        public double DisplayScale { get; }

        [DataDictionary(ValidFrom = "25.1")]
        public int FswWidth { get; }

        [DataDictionary(ValidFrom = "25.1")]
        public int FswHeight { get; }

        [DataDictionary(ValidFrom = "25.1")]
        public bool IsFswMaximized { get; }

        [DataDictionary(ValidFrom = "25.1", Description = "Event version")]
        public override Version EventVersion
        {
            get { return new Version(1, 0, 0, 0); }
        }
    }
}
