/*
 * Collects IndicatorId entries under one group and unit, and gives entries without a section name
 * this section's name. The first AddItem overload adds a prepared entry and returns the section so
 * calls can be chained. The second builds an entry from a trimmer name and optional tonal and
 * voice demo ids.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;

namespace Galmeria.Phoenix.CommonUI.Support.Indicators
{
    public class IndicatorSection
    {
        public List<IndicatorId> Items { get; } = new List<IndicatorId>();

        public IndicatorSection(string groupName, string unitName, string sectionName = null, string description = null)
        {
            GroupName = groupName;
            UnitName = unitName;
            SectionName = sectionName;
            Description = description;
        }

        public string GroupName { get; }

        /// <summary>
        /// The only settable property, so the unit can be changed after construction.
        /// </summary>
        public string UnitName { get; set; }

        public string SectionName { get; }

        public string Description { get; }

        /// <summary>
        /// Fills in SectionName only when it is null, so an empty string is kept. The passed object
        /// itself is changed.
        /// </summary>
        public IndicatorSection AddItem(IndicatorId indicator)
        {
            Items.Add(indicator);
            if (indicator.SectionName == null)
            {
                indicator.SectionName = SectionName;
            }

            return this;
        }

        /// <summary>
        /// Returns void, so it cannot be chained. An empty or null sectionName falls back to this
        /// section's name.
        /// </summary>
        public void AddItem(string trimmerName, string tonalTrimmerId = null, string voiceTrimmerId = null,
            string sectionName = null, string descriptionKey = null, bool areSidesAlwaysCoupled = false)
        {
            Dictionary<NotificationType, string> demoIds = new Dictionary<NotificationType, string>();

            // Null or empty ids are skipped. Tonal maps to Acoustic and voice to Spoken, so
            // entries built here never carry Vibration or IndicatorDemonstration ids.
            if (!string.IsNullOrEmpty(tonalTrimmerId))
            {
                demoIds.Add(NotificationType.Acoustic, tonalTrimmerId);
            }

            if (!string.IsNullOrEmpty(voiceTrimmerId))
            {
                demoIds.Add(NotificationType.Spoken, voiceTrimmerId);
            }

            var indicatorId = new IndicatorId
            {
                AreSidesAlwaysCoupled = areSidesAlwaysCoupled,
                DemoIdByType = demoIds,
                DescriptionKey = descriptionKey,
                SectionName = string.IsNullOrEmpty(sectionName) ? SectionName : sectionName,
                TrimmerName = trimmerName,
            };
            Items.Add(indicatorId);
        }
    }
}
