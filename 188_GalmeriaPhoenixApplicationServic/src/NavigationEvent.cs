/*
 * Usage event that records a move from one view to another, together with how the move was
 * started.
 */
using System;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.ApplicationService.UsageLoggingService
{
    /// <summary>
    /// How a view was reached.
    /// </summary>
    public enum ViewActivationSource
    {
        Unknown
    }

    /// <summary>
    /// The user went from one view to another.
    /// </summary>
    [DataDictionary(Type = DataDictionaryPurpose.Event,
        Service = ServiceType.Godzilla,
        DataSensitivity = Sensitivity.NoPII)]
    public class NavigationEvent : UsageLoggingEventBase
    {
        public NavigationEvent(string fromView, string toView, ViewActivationSource source)
        {
            FromView = fromView;
            ToView = toView;
            Source = source;
        }

        public string FromView { get; }

        public string ToView { get; }

        public ViewActivationSource Source { get; }

        /// <summary>
        /// Version(1, 0, 0) has no revision part and does not equal Version(1, 0, 0, 0), which
        /// matters for exact version matches such as the whitelist.
        /// </summary>
        public override Version EventVersion => new Version(1, 0, 0);
    }
}
