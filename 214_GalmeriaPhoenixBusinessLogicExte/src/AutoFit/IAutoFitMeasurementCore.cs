/*
 * Runs measurements. Aided and unaided manual runs start from a fitting session id, a rem session
 * id and a configuration, and can then be stopped or resumed. The interface is IDisposable and
 * exposes its connection callbacks.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal interface IAutoFitMeasurementCore : IDisposable
    {
        void StartAidedMeasurement(string fittingSessionId, string remSessionId, RemMeasurementConfiguration config);
        void StartUnaidedManualMeasurement(string fittingSessionId, string remSessionId, RemMeasurementConfiguration config);
        void Stop();
        void Resume();
        void RemovePreviousMeasurement(string fittingSessionId);
        IHIConnectionCallbacks ConnectionCallback { get; }
    }
}
