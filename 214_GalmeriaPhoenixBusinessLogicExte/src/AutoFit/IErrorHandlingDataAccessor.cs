/*
 * Stores a RemErrorDescriptor against a fitting session and reads it back as ErrorInfo.
 */
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal interface IErrorHandlingDataAccessor
    {
        void SetErrorInfoInRemSession(string fittingSessionId, RemErrorDescriptor errorDescriptor);
        ErrorInfo GetErrorInfoFromRemSession(string fittingSessionId);
    }
}
