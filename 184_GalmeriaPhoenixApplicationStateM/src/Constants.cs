/*
 * Names the definition elements (the ...Node values) and attributes (the ...Attr values) of the
 * state machine, plus strings used to name transition commands. Because these are const, the
 * values are compiled into the code that uses them.
 */
namespace Galmeria.Phoenix.Application.StateMachineEngine
{
    static class Constants
    {
        public const string StateDeclarationNode = "StateDeclaration";
        public const string ViewMappingNode = "ViewMapping";
        public const string StateNode = "State";
        public const string NavigationFlowNode = "NavigationFlow";
        /// <summary>
        /// The value "Execute" differs from the constant's name; matching uses the value.
        /// </summary>
        public const string NavigationActionNode = "Execute";
        public const string TransitionNode = "Transition";
        public const string OnEnterRequestedNode = "OnEnterRequested";
        public const string OnEnterStateNode = "OnEnter";
        public const string OnLeaveStateNode = "OnLeave";
        public const string ActionIdAttr = "action";
        public const string ActionGuardIdAttr = "guard";
        public const string StateIdAttr = "id";
        public const string StateTypeAttr = "type";
        public const string StateDefaultAttr = "default";
        public const string StateShouldConfirmClosingAttr = "shouldConfirmClosing";
        public const string TransitionAutoAttr = "auto";
        public const string TransitionTargetStateAttr = "targetState";
        public const string TransitionDecisionStateAttr = "decisionState";
        public const string TransitionGuardsAttr = "guards";
        public const string AvailableGuardsAttr = "available_guards";
        public const string TransitionTriggerAttr = "trigger";
        public const string CommandAttr = "command";
        public const string StateViewAttr = "view";

        public const string ToOriginalTargetStateAttr = "toOriginalTargetState";
        public const string ToPreviousStateAttr = "toPreviousState";
        /// <summary>
        /// LeavePopupStateCommand below also begins with this prefix.
        /// </summary>
        public const string TransitionCommandPrefix = "To_";
        public const string LeavePopupStateCommand = "To_PreviousState";
    }
}
