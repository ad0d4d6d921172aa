/*
 * Maps a communication medium, a count of sides and a high-speed flag to an estimated upload
 * duration, which callers treat as seconds. Only the listed combinations have their own value;
 * anything else, such as MicroUsb at low speed or a count of 0 or 3, falls back to 60. For
 * example, (Charger, 2, false) gives 300.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager
{
    internal static class EstimatedDduUpdateTime
    {
        private const int DefaultDuration = 60;
        
        /// <summary>
        /// Value-tuple keys compare by their fields, so any tuple with the same three values finds
        /// the entry.
        /// </summary>
        private static readonly Dictionary<(CommunicationMedium, int, bool), int> EstimatedDurations = new Dictionary<(CommunicationMedium, int, bool), int>
        {
            { (CommunicationMedium.Charger, 1, true), 10 },
            { (CommunicationMedium.Charger, 2, true), 12 },
            { (CommunicationMedium.Charger, 1, false), 150 },
            { (CommunicationMedium.Charger, 2, false), 300 },
            { (CommunicationMedium.MicroUsb, 1, true), 20 },
            { (CommunicationMedium.MicroUsb, 2, true), 30 },
            { (CommunicationMedium.Lightning, 1, true), 8 },
            { (CommunicationMedium.Lightning, 2, true), 10 },
        };

        public static int GetEstimatedUpdateTime(int numberHis, CommunicationMedium communicationMedium, bool isHighSpeedMedium)
        {
            if (EstimatedDurations.ContainsKey((communicationMedium, numberHis, isHighSpeedMedium)))
            {
                return EstimatedDurations[(communicationMedium, numberHis, isHighSpeedMedium)];
            }

            return DefaultDuration;
        }
    }
}
