/*
 * Makes an attached view appear and then fade out each time IsTriggered switches from false to
 * true. The view is shown at full opacity, held for FadeOffAnimationDelay milliseconds, faded over
 * 250 ms, and then IsTriggered is set back to false, which the two-way binding can pass back to
 * the source so the view can be triggered again. The behavior copies the attached view's binding
 * context so its own bindings resolve against the same data.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using System;
using System.Threading.Tasks;
using Bindables.Maui;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

using Syrora.OneApp.Lib.InternalFramework;
 
[Open]
public partial class ShowAndFadeOffBehavior : Behavior<View>
{
    private View? _element;

    public const int FadeOffAnimationDelay = 2000;

    [BindableProperty(typeof(bool), BindingMode = BindingMode.TwoWay, OnPropertyChanged = nameof(OnIsTriggeredPropertyChanged))]
    public static readonly BindableProperty IsTriggeredProperty;

    private static void OnIsTriggeredPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if(bindable is not ShowAndFadeOffBehavior behavior)
        {
            return;
        }

        // Only a false-to-true change starts the sequence; setting true while it is already true
        // does nothing until the reset.
        if(oldValue is not false)
        {
            return;
        }

        if(newValue is not true)
        {
            return;
        }

        if(behavior._element != null)
        {
            behavior._element.IsVisible = true;
            behavior._element.Opacity = 1.0d;

            _ = Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(FadeOffAnimationDelay);
                    await behavior._element.FadeTo(0.0d, length: 250);

                    behavior.IsTriggered = false;
                }
                catch(Exception ex)
                {
                    // Failures during the delay or fade are logged rather than rethrown, because
                    // nothing awaits this task.
                    Application.Current.ResolveService<IAppLogger<ShowAndFadeOffBehavior>>().Error(ex, "Failed to fade off");
                }
            });
        }
    }

    protected override void OnAttachedTo(View bindable)
    {
        this._element = bindable;
        this._element.BindingContextChanged += OnElementBindingContextChanged;
    }

    private void OnElementBindingContextChanged(object? sender, EventArgs e)
    {
        BindingContext = _element?.BindingContext;
    }

    protected override void OnDetachingFrom(View bindable)
    {
        if(_element == null)
        {
            return;
        }

        _element.BindingContextChanged -= OnElementBindingContextChanged;
        _element = null;
    }
}
