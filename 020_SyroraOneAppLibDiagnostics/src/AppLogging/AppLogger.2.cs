/*
 * Writes application log events through Serilog, tagging each event with the type it was created
 * for and with the name of the calling method. Each public level method checks the level first,
 * then runs the Serilog call inside a pushed SourceMethod context property, so that the property
 * exists only for that one event.
 */
using System;
using System.Runtime.CompilerServices;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Enums;
using Serilog;
using Serilog.Context;
using Serilog.Events;

namespace Syrora.OneApp.Lib.Diagnostics.AppLogging
{
    public sealed partial class AppLogger<TLoggerContext> : IAppLogger<TLoggerContext>, IAppLogger
    {
        /// <summary>
        /// Serilog's ForContext(Type) gives this logger a SourceContext property holding the full
        /// name of TLoggerContext. It is built from the static Log.Logger that exists when the
        /// constructor runs.
        /// </summary>
        private readonly ILogger _serilogLogger;

        public AppLogger( ) { _serilogLogger = Log.ForContext( typeof( TLoggerContext ) ); }

        #region Level Logging

        /// <summary>
        /// The compiler fills callerMemberName with the calling member's name, so a call from a
        /// method named Load logs with SourceMethod "Load".
        /// </summary>
        public void Debug(
            string           message
          , object[]         propertyValues
          , [CallerMemberName] string callerMemberName = "" )
        {
            // The level check comes first, so a disabled level skips both the context push and the
            // closure allocation.
            if ( IsLevelEnabled( LogLevel.Debug ) )
                PushMethodProperty( ( ) => _serilogLogger.Debug( message, propertyValues ), callerMemberName );
        }

        public void Information(
            string           message
          , object[]         propertyValues
          , [CallerMemberName] string callerMemberName = "" )
        {
            if ( IsLevelEnabled( LogLevel.Information ) )
                PushMethodProperty( ( ) => _serilogLogger.Information( message, propertyValues ), callerMemberName );
        }

        public void Warning(
            string           message
          , object[]         propertyValues
          , [CallerMemberName] string callerMemberName = "" )
        {
            if ( IsLevelEnabled( LogLevel.Warning ) )
                PushMethodProperty( ( ) => _serilogLogger.Warning( message, propertyValues ), callerMemberName );
        }

        /// <summary>
        /// This parameter has no CallerMemberName attribute, so SourceMethod is whatever the caller
        /// passes, and empty if it passes nothing. The same holds for the exception overloads of
        /// Error and Fatal.
        /// </summary>
        public void Warning(
            Exception exception
          , string    message
          , object[]  propertyValues
          , string    callerMemberName = ""
        )
        {
            if ( IsLevelEnabled( LogLevel.Warning ) )
                PushMethodProperty(
                    ( ) => _serilogLogger.Warning( exception, message, propertyValues )
                  , callerMemberName );
        }

        public void Error(
            string           message
          , object[]         propertyValues
          , [CallerMemberName] string callerMemberName = "" )
        {
            if ( IsLevelEnabled( LogLevel.Error ) )
                PushMethodProperty( ( ) => _serilogLogger.Error( message, propertyValues ), callerMemberName );
        }

        public void Error(
            Exception exception
          , string    message
          , object[]  propertyValues
          , string    callerMemberName = ""
        )
        {
            if ( IsLevelEnabled( LogLevel.Error ) )
                PushMethodProperty(
                    ( ) => _serilogLogger.Error( exception, message, propertyValues )
                  , callerMemberName );
        }

        public void Fatal(
            Exception exception
          , string    message
          , object[]  propertyValues
          , string    callerMemberName = ""
        )
        {
            if ( IsLevelEnabled( LogLevel.Fatal ) )
                PushMethodProperty(
                    ( ) => _serilogLogger.Fatal( exception, message, propertyValues )
                  , callerMemberName );
        }

        #endregion

        #region Configuration

        /// <summary>
        /// The LogLevel is converted to a Serilog level, and the answer comes from the wrapped
        /// logger's configured minimum level.
        /// </summary>
        public bool IsLevelEnabled( LogLevel level ) { return _serilogLogger.IsEnabled( level.ToSerilogLogEventLevel( ) ); }

        #endregion

        #region Helpers

        private static void PushMethodProperty( Action loggingAction, string methodName )
        {
            // Disposing the pushed property removes it after the call, so it cannot leak onto
            // later events on the same async flow. It appears on events only when the logger is
            // enriched from LogContext.
            using ( LogContext.PushProperty( "SourceMethod", methodName ) )
            {
                loggingAction.Invoke( );
            }
        }

        #endregion
    }
}
