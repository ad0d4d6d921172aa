using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// Dialog multitask extensions.
	/// </summary>
	public static class DialogMultitaskExtensions
	{
		/// <summary>
		/// Using a DependencyProperty as the backing store for FooterLabel.
		/// This enables Dialog`s Footer to display label parameter passed.
		/// Main reason of creating this dependency property instead of using Title in its GroupBox wrap is the fact
		/// that automatic show/hide semantic of the latter  makes it impossible to display title when control contains
		/// only one component.
		/// </summary>
		public static readonly DependencyProperty FooterLabelProperty =
			DependencyProperty.RegisterAttached("FooterLabel", typeof(string), typeof(DialogMultitaskExtensions),
				new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

		/// <summary>
		/// Sets the footer label.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="value">The value.</param>
		public static void SetFooterLabel(DependencyObject element, string value)
		{
			// FooterLabel inherits down the tree, so setting it on the dialog reaches nested
			// controls.
			element.SetValue(FooterLabelProperty, value);
		}
		
		/// <summary>
		/// Gets the footer label.
		/// </summary>
		/// <param name="element">The element.</param>
		public static string GetFooterLabel(DependencyObject element)
		{
			return (string)element.GetValue(FooterLabelProperty);
		}

		/// <summary>
		/// Using a DependencyProperty as the backing store for ForceMaxAvailableHeight.
		/// 
		/// This enables animation, styling, binding, etc...
		/// ForceMaxAvailableHeight set to true will force Dialog, with enabled multitasking support (or with registered multitask provider),
		/// to use all multitask provided space by removing standard Dialog`s MaxHeight constrains.
		/// </summary>
		public static readonly DependencyProperty ForceMaxAvailableHeightProperty =
			DependencyProperty.RegisterAttached("ForceMaxAvailableHeight", typeof(bool), typeof(DialogMultitaskExtensions),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

		/// <summary>
		/// Sets the force use of maximum available height.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="value">The value.</param>
		public static void SetForceMaxAvailableHeight(DependencyObject element, bool value)
		{
			// This value also inherits, so one setting applies to the whole dialog content.
			element.SetValue(ForceMaxAvailableHeightProperty, value);
		}

		/// <summary>
		/// Gets the force use of maximum available height. 
		/// </summary>
		/// <param name="element">The element.</param>
		public static bool GetForceMaxAvailableHeight(DependencyObject element)
		{
			return (bool)element.GetValue(ForceMaxAvailableHeightProperty);
		}
	}
}
