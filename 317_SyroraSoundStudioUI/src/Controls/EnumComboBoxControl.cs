/*
 * Shows the values of a chosen enum type as the items of a combo box. Assigning `EnumType` runs
 * the static change callback, which forwards the new type to an instance method that replaces
 * `ItemsSource` with that type's values.
 */
namespace Syrora.SoundStudio.UI.Controls
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    [ExcludeFromCodeCoverage]
    public class EnumComboBoxControl : ComboBox
    {
        public static readonly DependencyProperty EnumTypeProperty;

        static EnumComboBoxControl()
        {
            EnumTypeProperty = DependencyProperty.Register(
                nameof(EnumType),
                typeof(Type),
                typeof(EnumComboBoxControl),
                new PropertyMetadata(null, OnTypePropertyChanged));

            // Makes WPF look up a default style keyed by this type instead of inheriting the plain
            // ComboBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EnumComboBoxControl), new FrameworkPropertyMetadata(typeof(EnumComboBoxControl)));
        }

        public Type EnumType
        {
            get
            {
                return (Type)GetValue(EnumTypeProperty);
            }

            set
            {
                SetValue(EnumTypeProperty, value);
            }
        }

        private static void OnTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (EnumComboBoxControl)d;
            control.OnTypeChanged((Type)e.NewValue);
        }

        /// <summary>
        /// `Enum.GetValues` needs an enum type and throws for any other `Type`. The returned array
        /// lists the members in the order of their underlying values.
        /// </summary>
        private void OnTypeChanged(Type newValue)
        {
            var enumValues = Enum.GetValues(newValue);
            ItemsSource = enumValues;
        }
    }
}
