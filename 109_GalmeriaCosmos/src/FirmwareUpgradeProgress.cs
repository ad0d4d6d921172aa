using System;
using System.Collections.Generic;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Splits progress into timed sections. Overall percentage and time remaining come from the
    /// estimated lengths of the finished sections plus a fraction of the current one.
    /// </summary>
    public class FirmwareUpgradeProgress : IProgress<int>
    {
        private List<TimeSpan> sectionTimeEstimateList;
        private List<string> sectionDescriptionList;
        private int currentSection;
        private TimeSpan estimatedTotal;

        public event EventHandler<FirmwareProgressEventArgs> ProgressChanged;

        public FirmwareUpgradeProgress()
        {
            sectionTimeEstimateList = new List<TimeSpan>();
            sectionDescriptionList = new List<string>();
            currentSection = 0;
            estimatedTotal = new TimeSpan();
        }

        /// <summary>
        /// Add an estimated time span extracted from a new conceptual "section" of algorithmic progress.
        /// Calculates total overall percentage complete from estimates as input. Makes no attempt to
        /// synchronise the two values.
        /// </summary>
        /// <param name="timeSpan">Estimated length of the code section this progress refers to.</param>
        public void AddSectionEstimate(TimeSpan timeSpan)
        {
            AddSectionEstimate("", timeSpan);
        }

        /// <summary>
        /// Add an estimated time span extracted from a new conceptual "section" of algorithmic progress.
        /// Calculates total overall percentage complete from estimates as input. Makes no attempt to
        /// synchronise the two values.
        /// Also allows you to label the section with a short description e.g. for user display
        /// </summary>
        /// <param name="description">Information we would like to pass to the user.</param>
        /// <param name="timeSpan">Estimated length of the code section this progress refers to.</param>
        public void AddSectionEstimate(string description, TimeSpan timeSpan)
        {
            estimatedTotal += timeSpan;
            sectionTimeEstimateList.Add(timeSpan);
            sectionDescriptionList.Add(description);
        }
        /// <summary>
        /// Notify that we want to move to the next "section" of algorithmic process.
        /// </summary>
        public void NextSection()
        {
            // No bounds check here. Moving past the last section makes the next Report throw.
            this.currentSection++;
        }

        /// <summary>
        /// Report progress as a percentage of the current section.
        /// Issues the ProgressChanged event with a FirmwareProgressEventArgs instance
        /// containing the current section's percentage complete, as well as a calculation
        /// of estimated percentage complete overall. Percentages are calculated as the
        /// Round-Down integers within the range 0 to 100 inclusive.
        /// </summary>
        /// <param name="currentSectionProgress">Percentage progress (integer within 0 to 100 inclusive)</param>
        public void Report(int currentSectionProgress)
        {
            if (currentSection >= sectionTimeEstimateList.Count)
            {
                throw new InvalidOperationException("All sections has been processed.");
            }

            Report(sectionDescriptionList[currentSection], currentSectionProgress);
        }



        /// <summary>
        /// Report progress as a percentage of the current section.
        /// Issues the ProgressChanged event with a FirmwareProgressEventArgs instance
        /// containing the current section's percentage complete, as well as a calculation
        /// of estimated percentage complete overall. Percentages are calculated as the
        /// Round-Down integers within the range 0 to 100 inclusive.
        /// </summary>
        /// <param name="description">Information we would like to pass to the user, e.g. percentage as string.</param>
        /// <param name="currentSectionProgress">Percentage progress (integer within 0 to 100 inclusive)</param>
        public void Report(string description, int currentSectionProgress)
        {
            if (sectionTimeEstimateList.Count == 0)
            {
                throw new InvalidOperationException("Section list is empty.");
            }

            if (currentSection >= sectionTimeEstimateList.Count)
            {
                throw new InvalidOperationException("All sections has been processed.");
            }

            var firmwareProgress = new FirmwareProgressEventArgs();
            var sofar = new TimeSpan(0);

            for (int i = 0; i < currentSection; i++)
            {
                sofar += sectionTimeEstimateList[i];
            }

            // A section of 10 s at 50% adds 5 s to the finished total. Values outside 0 to 100
            // aren't clamped, so the overall percentage can go past that range.
            sofar += new TimeSpan((sectionTimeEstimateList[currentSection].Ticks * currentSectionProgress) / 100);

            // If every estimate is zero, progress shows as complete instead of dividing by zero.
            if (estimatedTotal.Ticks == 0)
            {
                firmwareProgress.Percentage = 100;
                firmwareProgress.TimeRemaining = new TimeSpan(0);
            }
            else
            {
                firmwareProgress.Percentage = (int)(100L * sofar.Ticks / estimatedTotal.Ticks);
                firmwareProgress.TimeRemaining = new TimeSpan((estimatedTotal.Ticks - sofar.Ticks));
            }

            firmwareProgress.CurrentSectionPercentage = currentSectionProgress;
            // The section number given to listeners starts at 1.
            firmwareProgress.CurrentSection = currentSection + 1;
            firmwareProgress.TotalSections = sectionTimeEstimateList.Count;
            firmwareProgress.CurrentDescription = description;

            if (this.ProgressChanged != null)
            {
                this.ProgressChanged(this, firmwareProgress);
            }
        }
    }
}
