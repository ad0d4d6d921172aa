/*
 * XML-serializable condition lists naming organizer steps, task groups, tasks and overlays, each
 * read from repeated elements of the matching name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Serializable]
    public class ConditionsLayout
    {
        public ConditionsLayout()
        {
            this.OrganizerSteps = new List<StateEntityLayout>();
            this.TaskGroups = new List<StateEntityLayout>();
            this.Tasks = new List<StateEntityLayout>();
            this.Overlays = new List<OverlayEntityLayout>();
            // Documents without a Type attribute keep AvailableAndCanExecute.
            this.ConditionLayoutType = ConditionLayoutTypes.AvailableAndCanExecute;
        }

        [XmlElement("OrganizerStep")]
        public List<StateEntityLayout> OrganizerSteps { get; set; }

        [XmlElement("TaskGroup")]
        public List<StateEntityLayout> TaskGroups { get; set; }

        [XmlElement("Task")]
        public List<StateEntityLayout> Tasks { get; set; }

        [XmlElement("Overlay")]
        public List<OverlayEntityLayout> Overlays { get; set; }

        [XmlAttribute("Type")]
        public ConditionLayoutTypes ConditionLayoutType { get; set; }
    }

    /// <summary>
    /// XML root element named Whitelist that reuses the ConditionsLayout lists and adds no members.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "Whitelist")]
    public class Whitelist : ConditionsLayout
    {
    }
}
