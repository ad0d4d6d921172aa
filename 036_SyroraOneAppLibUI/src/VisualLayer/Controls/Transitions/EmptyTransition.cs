using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls.Transitions;

// Used to stop alert bar animation without showing/hiding alert bar
internal sealed class EmptyTransition : Transition
{
    public EmptyTransition(AlertBar alertBar)
        : base(alertBar)
    {
    }
    protected override string AnimationHandle => "EmptyTransition";

    /// <summary>
    /// With no animation, running this only stops whatever animation is in progress under the
    /// shared handle logic.
    /// </summary>
    protected override Animation? CreateAnimation(AlertBarVisualState state, string? text) => null;

    public override void RunWithoutAnimation(AlertBarVisualState state, string? text)
    {
        // Do nothing here because we don't want to change alert bar state
    }
}
