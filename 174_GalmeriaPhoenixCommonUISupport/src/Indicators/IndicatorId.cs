using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;

namespace Galmeria.Phoenix.CommonUI.Support.Indicators
{
    /// <summary>
    /// Demo type is the key and the Id as used in spoken notification or indicator demonstration manager.
    /// </summary>
    public class IndicatorId
    {
        /// <summary>
        /// A null SectionName is filled in from the owning section by IndicatorSection.AddItem.
        /// </summary>
        public string TrimmerName { get; set; }
        public string DescriptionKey { get; set; }
        public string SectionName { get; set; }
        public bool AreSidesAlwaysCoupled { get; set; }
        /// <summary>
        /// Only types present here get a demo, and a type has at most one id, since a key can occur
        /// only once.
        /// </summary>
        public Dictionary<NotificationType, string> DemoIdByType { get; set; } = new Dictionary<NotificationType, string>();
    }
}
