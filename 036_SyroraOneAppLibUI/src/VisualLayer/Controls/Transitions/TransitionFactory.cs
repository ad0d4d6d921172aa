namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls.Transitions;

/// <summary>
/// Picks the transition for the bar's visibility and the new description; each transition instance
/// is created once and reused.
/// </summary>
internal sealed class TransitionFactory
{
    private readonly Lazy<Transition> _exitTransition;
    private readonly Lazy<Transition> _enterTransition;
    private readonly Lazy<Transition> _morphTransition;
    private readonly Lazy<Transition> _emptyTransition;

    private readonly Lazy<Transition> _morphAndHideTransition;

    public TransitionFactory(AlertBar alert)
    {
        _exitTransition = new Lazy<Transition>(new ExitTransition(alert));
        _enterTransition = new Lazy<Transition>(new EnterTransition(alert));
        _morphTransition = new Lazy<Transition>(new MorphTransition(alert));
        _emptyTransition = new Lazy<Transition>(new EmptyTransition(alert));

        // Morph-and-hide runs the morph first, then the exit.
        _morphAndHideTransition = new Lazy<Transition>(
            new CompositeTransition(alert)
                .AddTransition(_morphTransition)
                .AddTransition(_exitTransition));
    }

    public Transition GetTransition(bool isVisible, AlertBarUiDescription? description)
    {
        return isVisible switch
        {
            // empty because no visible alert bar, and there is no alert bar description
            false when description is null => _emptyTransition.Value,
            // enter when no alert bar is visible, but there is alert bar description
            false => GetEnterTransition(description),
            // always exit when alert bar is visible, but there is no alert bar description
            true when description is null => _exitTransition.Value,
            // visible alert bar -> morph
            var _ => GetMorphTransition(description)
        };
    }

    private Transition GetMorphTransition(AlertBarUiDescription target)
    {
        // morph content and hide automatically
        if (target?.AutoHideDelay != null)
        {
            return _morphAndHideTransition.Value;
        }

        // only morph content, can change from element to element
        return _morphTransition.Value;
    }

    private Transition GetEnterTransition(AlertBarUiDescription? target)
    {
        // Only standalone alerts enter; any other description on a hidden bar gets the empty
        // transition.
        if (target?.IsStandaloneAlert == true)
        {
            return _enterTransition.Value;
        }

        return _emptyTransition.Value;
    }
}
