/*
 * Two extension methods translate between the FreeFieldAngle and IncidenceAngle enums, pairing the
 * 0 members with each other and the 45 members with each other. Each falls back to the 0-degree
 * member for any other value, so an unmapped value never round-trips to where it started.
 */
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.CommonUI.Support.Preferences.Enums
{
    /// <summary>
    /// Incidence angle conversion.
    /// </summary>
    public static class IncidenceAngleConverter
    {
        /// <summary>
        /// Converts free field angle to incidence angle.
        /// </summary>
        public static IncidenceAngle ToIncidenceAngle(this FreeFieldAngle freeFieldAngle)
        {
            switch (freeFieldAngle)
            {
                case FreeFieldAngle.Angle0:
                    return IncidenceAngle.Degrees0;
                case FreeFieldAngle.Angle45:
                    return IncidenceAngle.Degrees45;
                // No exception is thrown here, so callers always get a valid angle; for example,
                // an added FreeFieldAngle member converts to Degrees0.
                default:
                    return IncidenceAngle.Degrees0;
            }
        }

        /// <summary>
        /// Converts incidence angle to free field angle.
        /// </summary>
        public static FreeFieldAngle ToFreeFieldAngle(this IncidenceAngle incidenceAngle)
        {
            switch (incidenceAngle)
            {
                case IncidenceAngle.Degrees0:
                    return FreeFieldAngle.Angle0;
                case IncidenceAngle.Degrees45:
                    return FreeFieldAngle.Angle45;
                default:
                    return FreeFieldAngle.Angle0;
            }
        }
    }
}
