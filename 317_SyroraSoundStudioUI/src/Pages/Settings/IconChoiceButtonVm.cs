/*
 * Backs a choice button: its command marks the button selected and then runs the onChoice
 * callback, if one was given. The icon, title, description and read-only flag are fixed at
 * construction, and only IsSelected changes and notifies.
 */
using System;
using System.Windows.Input;
using ReactiveUI;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.UI.Controls;

namespace Syrora.SoundStudio.UI.Pages.Settings
{
    /// <summary>
    /// A large choice button with an icon, a title and a description.
    /// </summary>
    public sealed class IconChoiceButtonVm : ReactiveObject
    {
        private bool isSelected;

        public IconChoiceButtonVm(Action onChoice, Symbol symbol, ILocalized<string> title, ILocalized<string> description, bool isReadOnly = false, bool isSelected = false)
        {
            Symbol = symbol;
            Title = title;
            Description = description;
            IsReadOnly = isReadOnly;
            // The field is set directly, so the initial value raises no change notification.
            this.isSelected = isSelected;
            Command = new RelayCommand(() =>
            {
                // The command only ever sets true; clearing the mark is left to whoever sets
                // IsSelected.
                IsSelected = true;
                onChoice?.Invoke();
            });
        }

        public ICommand Command { get; }

        public Symbol Symbol { get; }

        public ILocalized<string> Title { get; }

        public ILocalized<string> Description { get; }

        public bool IsReadOnly { get; }

        public bool IsSelected
        {
            get { return isSelected; }
            set { this.RaiseAndSetIfChanged(ref isSelected, value); }
        }
    }
}
