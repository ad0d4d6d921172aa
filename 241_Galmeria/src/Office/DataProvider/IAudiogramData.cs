/*
 * One stored audiogram record: a per-side set of audiograms with creation date, module and record
 * ids, an ignored-aided-points flag and an optional audible contrast threshold.
 */
using System;

namespace Galmeria.Office.DataProvider
{
    public interface IAudiogramData
    {
        DateTime CreationDate { get; set; }

        ISideable<IAudiograms> Audiogram { get; } 
        
        bool HasIgnoredAidedMeasurementPoints { get; set; }

        /// <summary>
        /// Nullable, so a missing threshold is told apart from zero.
        /// </summary>
        double? AudibleContrastThreshold { get; set; }
        
        int ModuleId { get; set; }
        int Id { get; set; }

        IAudiogramData Clone();
        bool IsEmpty();
    }
}
