// Stand-in for Mopups (not served): popup pages kept on a stack above the app's pages.
namespace Mopups.Pages
{
    /// <summary>A page shown as a popup over the current page.</summary>
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty BackgroundInputTransparentProperty =
            BindableProperty.Create(nameof(BackgroundInputTransparent), typeof(bool), typeof(PopupPage), false);

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public bool BackgroundInputTransparent
        {
            get => (bool)GetValue(BackgroundInputTransparentProperty);
            set => SetValue(BackgroundInputTransparentProperty, value);
        }

        /// <summary>Whether the popup's padding takes in the system bars; this stand-in draws under none.</summary>
        public static readonly BindableProperty HasSystemPaddingProperty =
            BindableProperty.Create(nameof(HasSystemPadding), typeof(bool), typeof(PopupPage), true);

        public bool HasSystemPadding
        {
            get => (bool)GetValue(HasSystemPaddingProperty);
            set => SetValue(HasSystemPaddingProperty, value);
        }

        /// <summary>
        /// There is no default value here, so a popup has no animation unless one is set; the
        /// library defaults this property to a ScaleAnimation.
        /// </summary>
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(Mopups.Animations.Base.IPopupAnimation), typeof(PopupPage));

        public Mopups.Animations.Base.IPopupAnimation? Animation
        {
            get => (Mopups.Animations.Base.IPopupAnimation?)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>The back button while the popup is shown; true keeps the popup.</summary>
        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;

        /// <summary>Called as the appearing animation starts and ends (also without an animation).</summary>
        protected virtual void OnAppearingAnimationBegin()
        {
        }

        protected virtual void OnAppearingAnimationEnd()
        {
        }

        protected virtual Task OnAppearingAnimationBeginAsync() => Task.CompletedTask;

        protected virtual Task OnAppearingAnimationEndAsync() => Task.CompletedTask;

        internal async Task RaiseAppearingAnimationBeginAsync()
        {
            OnAppearingAnimationBegin();
            await OnAppearingAnimationBeginAsync();
        }

        internal async Task RaiseAppearingAnimationEndAsync()
        {
            OnAppearingAnimationEnd();
            await OnAppearingAnimationEndAsync();
        }

        internal void RaiseAppearing() => OnAppearing();

        internal void RaiseDisappearing() => OnDisappearing();
    }
}

namespace Mopups.Animations.Base
{
    using Mopups.Pages;

    /// <summary>Runs a popup's appearing and disappearing animations.</summary>
    public interface IPopupAnimation
    {
        void Preparing(View content, PopupPage page);

        void Disposing(View content, PopupPage page);

        Task Appearing(View content, PopupPage page);

        Task Disappearing(View content, PopupPage page);
    }
}

namespace Mopups.Animations
{
    using Mopups.Animations.Base;
    using Mopups.Pages;

    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>Moves the popup's content in from and out to a side.</summary>
    public class MoveAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 300;

        public uint DurationOut { get; set; } = 300;

                public Easing EasingIn { get; set; } = Easing.SinOut;

                public Easing EasingOut { get; set; } = Easing.SinIn;

        /// <summary>
        /// Nothing in this stub reads this property; in the library, true also fades the popup
        /// page's background color in and out.
        /// </summary>
        public bool HasBackgroundAnimation { get; set; } = true;

        public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Bottom;

        public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Bottom;

        public void Preparing(View content, PopupPage page)
        {
        }

        public void Disposing(View content, PopupPage page)
        {
        }

        /// <summary>
        /// PositionIn is read nowhere in this stub, so the content is never first placed off its
        /// start side as the library does before sliding in; here Appearing only slides it back to
        /// zero from wherever it already sits.
        /// </summary>
        public Task Appearing(View content, PopupPage page) =>
            content.TranslateTo(0, 0, DurationIn, EasingIn);

        public Task Disappearing(View content, PopupPage page)
        {
            var (x, y) = PositionOut switch
            {
                MoveAnimationOptions.Left => (-page.Width, 0d),
                MoveAnimationOptions.Right => (page.Width, 0d),
                MoveAnimationOptions.Top => (0d, -page.Height),
                MoveAnimationOptions.Bottom => (0d, page.Height),
                _ => (0d, 0d)
            };
            return content.TranslateTo(x, y, DurationOut, EasingOut);
        }
    }

    /// <summary>Scales the popup's content in and out.</summary>
    public class ScaleAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 200;

        public uint DurationOut { get; set; } = 200;

                public Easing EasingIn { get; set; } = Easing.SinOut;

                public Easing EasingOut { get; set; } = Easing.SinIn;

        public double ScaleIn { get; set; } = 0.8;

        public double ScaleOut { get; set; } = 0.8;

        public bool HasBackgroundAnimation { get; set; } = true;

        public void Preparing(View content, PopupPage page) => content.Scale = ScaleIn;

        public void Disposing(View content, PopupPage page)
        {
        }

        public Task Appearing(View content, PopupPage page) => content.ScaleTo(1, DurationIn, EasingIn);

        public Task Disappearing(View content, PopupPage page) => content.ScaleTo(ScaleOut, DurationOut, EasingOut);
    }
}

namespace Mopups.Events
{
    using Mopups.Pages;

    public sealed class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page, bool isAnimated)
        {
            Page = page;
            IsAnimated = isAnimated;
        }

        public PopupPage Page { get; }

        public bool IsAnimated { get; }
    }
}

namespace Mopups.Interfaces
{
    using Mopups.Events;
    using Mopups.Pages;

    /// <summary>The stack of shown popups, the last one on top.</summary>
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);

        event EventHandler<PopupNavigationEventArgs> Pushing;

        event EventHandler<PopupNavigationEventArgs> Pushed;

        event EventHandler<PopupNavigationEventArgs> Popping;

        event EventHandler<PopupNavigationEventArgs> Popped;
    }
}

namespace Mopups.Services
{
    using Mopups.Events;
    using Mopups.Interfaces;
    using Mopups.Pages;

    public sealed class MopupService : IPopupNavigation
    {
        private static readonly Lazy<MopupService> Default = new(() => new MopupService());
        private readonly List<PopupPage> _stack = new();

        public static IPopupNavigation Instance => Default.Value;

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (_stack)
                    return _stack.ToList();
            }
        }

        public event EventHandler<PopupNavigationEventArgs>? Pushing;

        public event EventHandler<PopupNavigationEventArgs>? Pushed;

        public event EventHandler<PopupNavigationEventArgs>? Popping;

        public event EventHandler<PopupNavigationEventArgs>? Popped;

        /// <summary>
        /// Nothing reaches the screen in this stub: the page only joins the list and gets its
        /// appearing calls, while the library also adds it to the platform's window above the app's
        /// pages.
        /// </summary>
        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (_stack)
            {
                if (_stack.Contains(page))
                    throw new InvalidOperationException("The popup is already shown.");
            }

            Pushing?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            lock (_stack)
                _stack.Add(page);
            page.RaiseAppearing();
            await page.RaiseAppearingAnimationBeginAsync();
            if (animate && page.Animation != null && page.Content != null)
            {
                page.Animation.Preparing(page.Content, page);
                await page.Animation.Appearing(page.Content, page);
            }

            await page.RaiseAppearingAnimationEndAsync();

            Pushed?.Invoke(this, new PopupNavigationEventArgs(page, animate));
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage top;
            lock (_stack)
            {
                if (_stack.Count == 0)
                    throw new InvalidOperationException("No popup is shown.");
                top = _stack[^1];
            }

            return RemovePageAsync(top, animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            foreach (var page in PopupStack.Reverse())
                await RemovePageAsync(page, animate);
        }

        public async Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            lock (_stack)
            {
                if (!_stack.Contains(page))
                    throw new InvalidOperationException("The popup is not shown.");
            }

            Popping?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            if (animate && page.Animation != null && page.Content != null)
            {
                await page.Animation.Disappearing(page.Content, page);
                page.Animation.Disposing(page.Content, page);
            }

            lock (_stack)
                _stack.Remove(page);
            page.RaiseDisappearing();
            Popped?.Invoke(this, new PopupNavigationEventArgs(page, animate));
        }
    }
}
