/*
 * Declares two attached settings: MinCountToBeVisible, a double that defaults to 1, and
 * IsDropDownButtonEnabled, a bool that defaults to true. Both only store values for whoever reads
 * them.
 */
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
	public static class OptionalDropDownButtonExtensions
	{

		/// <summary>
		/// UIPropertyMetadata has no inherit flag, so each element must set its own value or it
		/// gets the default; unlike the notification Style, nothing flows down from a container.
		/// </summary>
		public static readonly DependencyProperty MinCountToBeVisibleProperty
			= DependencyProperty.RegisterAttached(
				name: "MinCountToBeVisible",
				propertyType: typeof(double),
				ownerType: typeof(OptionalDropDownButtonExtensions),
				defaultMetadata: new UIPropertyMetadata(defaultValue: 1.0)
			 );

		public static double GetMinCountToBeVisible(DependencyObject obj)
			=> (double)obj.GetValue(MinCountToBeVisibleProperty);

		public static void SetMinCountToBeVisible(DependencyObject obj, double value)
			=> obj.SetValue(MinCountToBeVisibleProperty, value);



		public static readonly DependencyProperty IsDropDownButtonEnabledProperty
			= DependencyProperty.RegisterAttached(
				name: "IsDropDownButtonEnabled",
				propertyType: typeof(bool),
				ownerType: typeof(OptionalDropDownButtonExtensions),
				defaultMetadata: new UIPropertyMetadata(defaultValue: true)
			 );

		public static bool GetIsDropDownButtonEnabled(DependencyObject obj)
			=> (bool)obj.GetValue(IsDropDownButtonEnabledProperty);

		public static void SetIsDropDownButtonEnabled(DependencyObject obj, bool value)
			=> obj.SetValue(IsDropDownButtonEnabledProperty, value);

	}
}
