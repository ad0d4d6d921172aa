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

        public Mopups.Interfaces.IPopupAnimation? Animation { get; set; }

        /// <summary>The back button while the popup is shown; true keeps the popup.</summary>
        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;

        internal void RaiseAppearing() => OnAppearing();

        internal void RaiseDisappearing() => OnDisappearing();
    }
}

namespace Mopups.Interfaces
{
    using Mopups.Pages;

    public interface IPopupAnimation
    {
    }

    /// <summary>The stack of shown popups, the last one on top.</summary>
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Mopups.Services
{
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

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (_stack)
            {
                if (_stack.Contains(page))
                    throw new InvalidOperationException("The popup is already shown.");
                _stack.Add(page);
            }

            page.RaiseAppearing();
            return Task.CompletedTask;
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

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            lock (_stack)
            {
                if (!_stack.Remove(page))
                    throw new InvalidOperationException("The popup is not shown.");
            }

            page.RaiseDisappearing();
            return Task.CompletedTask;
        }
    }
}
