namespace GALMERIA.RemoteAssistance.Client.Util
{
    using System;

    /// <summary>
    /// Process-wide log sink of the remote-assistance client: messages at or above
    /// <see cref="MinLevel"/> go to <see cref="Sink"/> (none by default, so nothing is written).
    /// </summary>
    public static class Logger
    {
        public static LogLevel MinLevel { get; set; } = LogLevel.Info;

        public static Action<LogLevel, string> Sink { get; set; }

        public static void Log(LogLevel logLevel, string message)
        {
            if (logLevel == LogLevel.None || logLevel < MinLevel)
            {
                return;
            }

            Sink?.Invoke(logLevel, message);
        }
    }
}
