/*
 * ListBoxItem that adds an integer Index dependency property, defaulting to 0, which can be set or
 * bound from markup; no code here assigns it or reacts when it changes.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    public class HeaderedCommandSelectorItem : ListBoxItem
    {
#region Dependency properties

        public static readonly DependencyProperty IndexProperty = DependencyProperty.Register(nameof(Index),
                                                                                                typeof(int),
                                                                                                typeof(HeaderedCommandSelectorItem),
                                                                                                new PropertyMetadata(0));

#endregion

#region General properties

        [SuppressMessage("ReSharper", "InconsistentNaming")] public int Index
        {
            get => (int)GetValue(IndexProperty);
            set => SetValue(IndexProperty, value);
        }

#endregion
    }
}
