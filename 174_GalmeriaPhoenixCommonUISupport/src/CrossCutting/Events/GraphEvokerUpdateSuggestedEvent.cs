/*
 * Event carrying an evoker's header, content, severity and visibility, plus the names of the views
 * it targets; it holds only data.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using System.Windows;

namespace Galmeria.Phoenix.CommonUI.Support.CrossCutting.Events
{
    public class GraphEvokerUpdateSuggestedEvent : PhoenixEvent<GraphEvokerUpdateSuggestedEvent>
    {
        public string EvokerHeader { get; set; }
        public string EvokerContent { get; set; }
        public Severity EvokerSeverity { get; set; }
        public Visibility EvokerVisibility { get; set; }
        public string[] TargetViewNames { get; set; }
    }
}
