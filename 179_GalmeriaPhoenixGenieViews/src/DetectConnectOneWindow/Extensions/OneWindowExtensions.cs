/*
 * Defines three WPF attached properties, each with a static Get/Set pair that reads or writes the
 * value on any DependencyObject. All three are registered with
 * FrameworkPropertyMetadataOptions.Inherits, so a value set on a container element flows down to
 * every descendant in the element tree until a descendant sets its own. Two hold a bool that
 * defaults to false; the third holds a ReadOnlySideable<bool> that defaults to null.
 */
namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Extensions
{
    using System.Windows;

    using Galmeria.Phoenix.CommonUI;

    public static class OneWindowExtensions
    {
        /// <summary>
        /// Because of Inherits, setting this once on a parent element makes
        /// GetDisplaySelectedInstrumentDetails return the same value for every element beneath it.
        /// </summary>
        public static readonly DependencyProperty DisplaySelectedInstrumentDetailsProperty =
            DependencyProperty.RegisterAttached("DisplaySelectedInstrumentDetails", typeof(bool), typeof(OneWindowExtensions), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty CanChangeFittingLevelProperty =
            DependencyProperty.RegisterAttached("CanChangeFittingLevel", typeof(bool), typeof(OneWindowExtensions), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Unlike the two bool properties, the default here is null, so GetCanChangeSelection
        /// returns null on any element where neither it nor an ancestor has a value set.
        /// </summary>
        public static readonly DependencyProperty CanChangeSelectionProperty =
            DependencyProperty.RegisterAttached(
                "CanChangeSelection",
                typeof(ReadOnlySideable<bool>),
                typeof(OneWindowExtensions),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static void SetDisplaySelectedInstrumentDetails(DependencyObject element, bool value)
        {
            element.SetValue(DisplaySelectedInstrumentDetailsProperty, value);
        }

        public static bool GetDisplaySelectedInstrumentDetails(DependencyObject element)
        {
            // The unboxing cast is safe on elements that never had the value set, because the
            // registered default is false rather than null.
            return (bool)element.GetValue(DisplaySelectedInstrumentDetailsProperty);
        }

        public static void SetCanChangeFittingLevel(DependencyObject element, bool value)
        {
            element.SetValue(CanChangeFittingLevelProperty, value);
        }

        public static bool GetCanChangeFittingLevel(DependencyObject element)
        {
            return (bool)element.GetValue(CanChangeFittingLevelProperty);
        }

        public static void SetCanChangeSelection(DependencyObject element, ReadOnlySideable<bool> value)
        {
            element.SetValue(CanChangeSelectionProperty, value);
        }

        public static ReadOnlySideable<bool> GetCanChangeSelection(DependencyObject element)
        {
            return (ReadOnlySideable<bool>)element.GetValue(CanChangeSelectionProperty);
        }
    }
}
