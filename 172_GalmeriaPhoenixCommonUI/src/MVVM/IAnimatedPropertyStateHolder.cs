namespace Galmeria.Phoenix.CommonUI.MVVM;

/// <summary>
/// Defines the interface that an animated property state holder object must implement.
///
/// Animated property state holder objects are used by view model only, they are not exposed from
/// service implementations (IService). View model exposes property of type: AnimatedProperty&lt;T&gt;
/// that represents a value change that should result in UI animation.
///
/// For example, here's what a view model code that implements simple animation whenever value changed:
///
/// public AnimatedProperty&lt;double&gt; Value { get { return _animationState; } }
///
/// private void OnValueChange(double newValue)
/// {
///     var animatedProperty = new AnimatedProperty&lt;double&gt;(newValue, this.Value);
///     _animationState.SetState(animatedProperty);
/// }
///
/// private AnimatedProperty&lt;double&gt; _animationState = new AnimatedProperty&lt;double&gt;();
///
/// Actual animation is controlled by AnimationDispatcher.BeginAnimation and also DispatcherTimer, that is:
///
/// _dispatcherTimer = _animationTimerProvider.CreateDispatcherTimer(TimeSpan.FromMilliseconds(AnimationStepLengthMs));
/// _dispatcherTimer.Elapsed += OnTimerElapsed;
/// _dispatcherTimer.Start();
///
/// and then timer handler handles making progress on animation:
/// private void OnTimerElapsed(object sender, EventArgs e)
/// {
///     _animationState.TryAdvancingCurrentValue();
///     if (!_animationState.IsTransitioning)
///     {
///         _dispatcherTimer.Stop();
///     }
/// }
///
/// Notice also that AnimationDispatcher.BeginAnimation gets as a parameter an action
/// that is invoked at every step of the animation with the next value (e.g. double in the above example)
/// that is then assigned to the property of the view model. Normally, it is just assigned to the view
/// model and nothing else is done. Often, some "special" logic might be required. So, for example, one of the
/// clients of this interface also wants to play a beep as the animation advances.
/// This is why at every step "GetCurrentValueAsObject()" is added to the interface. The implementation
/// side takes note of the value from "TryAdvancingCurrentValue" and hands it back to the caller as an object,
/// so that the caller can inspect the value and apply some expression (and in the examples scenario beep at the
/// appropriate values only).
///
/// </summary>
public interface IAnimatedPropertyStateHolder
{
    /// <summary>
    /// Called on each animation timer tick to move the state one step toward its target; callers
    /// stop the timer once the transition is finished.
    /// </summary>
    void TryAdvancingCurrentValue();
    /// <summary>
    /// Returns the value reached by the last advance as an object, so a step callback can inspect
    /// it without knowing the type argument.
    /// </summary>
    object GetCurrentValueAsObject();
}
