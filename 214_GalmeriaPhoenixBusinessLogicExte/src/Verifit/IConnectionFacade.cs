/*
 * Declares muting and unmuting one side's instrument in a session named by string id; each call
 * takes an Action callback.
 */
using Galmeria.Phoenix.BusinessLogic;
using System;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    internal interface IConnectionFacade
    {
        void MuteInstrument(string clfsSessionId, StrictSide side, Action callback);
        void UnmuteInstrument(string clfsSessionId, StrictSide side, Action callback);
    }
}
