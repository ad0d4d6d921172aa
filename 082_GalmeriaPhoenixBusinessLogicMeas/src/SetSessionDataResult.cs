/*
 * Carries the result of AddClientRECDToSessionData: the session data, the sides affected and a
 * represcription case.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.MeasurementDataEngine
{
    public class SetSessionDataResult
    {
        public SessionData SessionData { get; set; }
        public List<StrictSide> AffectedSides { get; set; }
        public ReprescriptionCase ReprescriptionCase { get; set; }
    }
}
