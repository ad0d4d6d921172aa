namespace GALMERIA.RemoteAssistance.Common
{
    using System;

    /// <summary>
    /// The logger the remote-assistance cloud libraries write through; the host application
    /// supplies the implementation.
    /// </summary>
    public interface ILogger
    {
        void Debug(string message);

        void Error(string message);

        void Error(string message, Exception exception);

        void Fatal(string message);

        void Warn(string message);

        void Warn(string message, Exception exception);

        bool IsDebugEnabled { get; }

        bool IsErrorEnabled { get; }

        bool IsFatalEnabled { get; }

        bool IsWarnEnabled { get; }

        bool IsInfoEnabled { get; }
    }
}
