/*
 * Defines the in-memory model of the state machine. Each ApplicationState is a tree node linked
 * down through Substates and up through ParentState, and carries its type, view, transitions,
 * navigation flow, lifecycle command lists and guard strings. The collections are created once in
 * the constructor and exposed get-only, so callers fill them rather than replace them;
 * SearchableTransitions is the one collection with a setter.
 */
using System.Collections.Generic;
using System.Text;

namespace Galmeria.Phoenix.Application.StateMachineEngine
{
    enum ApplicationStateType
    {
        Initial,
        Normal,
        Popup,
        Final,
    }

    class ApplicationState
    {
        public string Id { get; set; }
        /// <summary>
        /// ToString joins these parts into a dotted name.
        /// </summary>
        public List<string> FullPath { get; }
        public ApplicationStateType StateType { get; set; }
        public bool IsPopupState => StateType == ApplicationStateType.Popup;
        public bool HasView => !string.IsNullOrEmpty(ViewName);
        public bool IsDefault { get; set; }
        public string ViewName { get; set; }
        /// <summary>
        /// Substates and ParentState are set independently; nothing here keeps the two directions
        /// consistent.
        /// </summary>
        public List<ApplicationState> Substates { get; }
        public HashSet<string> SearchableTransitions { get; set; }
        public List<TransitionDefinition> Transitions { get; }
        public List<TransitionDefinition> ExplicitTransitions { get; }
        public NavigationFlow NavigationFlow { get; }
        public List<string> OnLeaveCommands { get; }
        public List<string> OnEnterCommands { get; }
        public List<string> OnEnterRequestedCommands { get; }
        public string GuardIds { get; set; }
        public string AvailableGuardIds { get; set; }
        /// <summary>
        /// Defaults to true unless a definition sets it otherwise.
        /// </summary>
        public bool ShouldConfirmClosing { get; set; } = true;
        public ApplicationState ParentState { get; set; }

        public ApplicationState()
        {
            Substates = new List<ApplicationState>();
            SearchableTransitions = new HashSet<string>();
            Transitions = new List<TransitionDefinition>();
            ExplicitTransitions = new List<TransitionDefinition>();
            NavigationFlow = new NavigationFlow();
            OnEnterRequestedCommands = new List<string>();
            OnLeaveCommands = new List<string>();
            OnEnterCommands = new List<string>();
            FullPath = new List<string>();
        }

        /// <summary>
        /// Puts a '.' before every part, so ["Main", "Edit"] becomes ".Main.Edit"; an empty path
        /// gives "".
        /// </summary>
        public override string ToString()
        {
            var localBuilder = new StringBuilder();
            foreach (var str in FullPath)
            {
                localBuilder.Append('.');
                localBuilder.Append(str);
            }
            var result = localBuilder.ToString();
            return !string.IsNullOrEmpty(result) ? result : string.Empty;
        }

        /// <summary>
        /// Looks at every ancestor, not only the direct parent, and compares by Id. A null state,
        /// or one with no parent, gives false, and a state is not treated as its own parent.
        /// </summary>
        public bool IsParentFor(ApplicationState state)
        {
            while (state != null && state.ParentState != null)
            {
                if (state.ParentState.Id == Id) return true;
                state = state.ParentState;
            }
            return false;
        }
    }

    /// <summary>
    /// An action name paired with a guard string, held in order by NavigationFlow.
    /// </summary>
    class NavigationAction
    {
        public string Action { get; set; }
        public string Guard { get; set; }
    }

    class NavigationFlow
    {
        public List<NavigationAction> NavigationActions { get; }

        public NavigationFlow()
        {
            NavigationActions = new List<NavigationAction>();
        }
    }
}
