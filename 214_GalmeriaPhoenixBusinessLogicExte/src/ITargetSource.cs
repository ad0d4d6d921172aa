/*
 * Declares the contract for choosing a fitting rationale and for supplying targets, prescription
 * data and target data to REM measurements, with every member working on the given SessionData.
 */
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager
{
    internal interface ITargetSource
    {
        AutoFitRationale[] GetAvailableRationales(SessionData sessionData);
        void SetRationale(SessionData sessionData, AutoFitRationale autoFitRationale);
        void SetDefaultRationale(SessionData sessionData, bool keepPrevious = false);
        AutoFitRationale GetSelectedRationale(SessionData sessionData);

        Spectrum GetTargetForGainAdjustment(SessionData sessionData, StrictSide side);
        AutoFitSpectrum[] GetRemTargets(SessionData sessionData);

        /// <summary>
        /// The Try methods report success through their return value and pass the data out through
        /// the out parameter.
        /// </summary>
        bool TryGetPrescriptionData(SessionData sessionData, out RemSetPrescriptionData prescriptionData);
        bool TryGetTargetData(SessionData sessionData, RequestTargetInfo targetInfo, out RemSetTargetData targetData);

        void RefreshRemTargets(SessionData sessionData);
        void RequestRemRationales(SessionData sessionData, bool isStandalone);

        bool IsTargetSupplied(SessionData sessionData, AutoFitInputLevel inputLevel, StrictSide side);
    }
}
