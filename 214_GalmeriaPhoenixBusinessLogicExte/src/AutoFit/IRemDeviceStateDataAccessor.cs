/*
 * Keeps rem device state. It covers module configuration, measurement method, and whether targets
 * should be calculated, all in SessionData. The rem connection flag is keyed by fitting session id
 * instead.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal interface IRemDeviceStateDataAccessor
    {
        void SetRemModuleConfiguration(SessionData sessionData, RemModuleConfiguration remModuleConfiguration);

        RemModuleConfiguration GetRemModuleConfiguration(SessionData sessionData);

        /// <summary>
        /// The connection flag is keyed by a fitting session id string rather than SessionData.
        /// </summary>
        void SetIsConnectedToRem(string fittingSessionId, bool isConnectedToRem);

        bool IsConnectedToRem(string fittingSessionId);

        void SetRemProcedure(SessionData sessionData, RemProcedure remProcedure);

        RemProcedure GetRemProcedure(SessionData sessionData);

        void SetMesurementMethod(SessionData sessionData, MeasurementMethod measurementMethod);

        MeasurementMethod GetMeasurementMethod(SessionData sessionData);

        Sideable<bool> GetTargetShouldBeCalculated(SessionData sessionData);

        /// <summary>
        /// Two overloads: one replaces both sides at once, the other changes one side.
        /// </summary>
        void SetTargetShouldBeCalculated(SessionData sessionData, Sideable<bool> value);

        void SetTargetShouldBeCalculated(SessionData sessionData, StrictSide side, bool value);
    }
}
