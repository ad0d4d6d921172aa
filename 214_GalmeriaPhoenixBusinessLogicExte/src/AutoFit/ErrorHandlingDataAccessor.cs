/*
 * Stores REM error information, a category and a description, in the REM connection session data
 * of a fitting session, and reads it back through the base class's XML helpers.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    using System;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager;
    using Galmeria.Phoenix.BusinessLogic.SessionStorage;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

    [Export(typeof(IErrorHandlingDataAccessor), IsSingleton = true)]
    internal class ErrorHandlingDataAccessor : CommonDataAccessor, IErrorHandlingDataAccessor
    {
        [ImportingConstructor]
        internal ErrorHandlingDataAccessor(
            Lazy<IRemConnectionStorage> remConnectionStorage,
            Lazy<IMediumConnectionStorage> mediumConnectionStorage,
            [Instance(IsOptional = true)] ILogging<ErrorHandlingDataAccessor> logging = null)
        : base(remConnectionStorage, mediumConnectionStorage, logging) { }

        /// <summary>
        /// The category is stored as its ToString text. The base helper throws
        /// InvalidOperationException when no REM session can be opened for writing.
        /// </summary>
        public void SetErrorInfoInRemSession(string fittingSessionId, RemErrorDescriptor errorDescriptor)
        {
            this.SetSessionDataInRemSession(fittingSessionId, session =>
            {
                session.ErrorCategory = errorDescriptor.Category.ToString();
                session.ErrorDescription = errorDescriptor.Message;
            });
        }

        /// <summary>
        /// The default delegate throws, so a missing REM session is first logged by the base helper
        /// and then raises InvalidOperationException; no empty ErrorInfo is returned.
        /// </summary>
        public ErrorInfo GetErrorInfoFromRemSession(string fittingSessionId)
        {
            return this.GetSessionDataFromRemSession(fittingSessionId, session => new ErrorInfo
            {
                ErrorCategory = session.ErrorCategory,
                ErrorDescription = session.ErrorDescription
            }, () => throw new InvalidOperationException("No session found with id " + fittingSessionId));
        }
    }
}
