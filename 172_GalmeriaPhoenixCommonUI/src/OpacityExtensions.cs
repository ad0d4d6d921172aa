/*
 * Declares the attached flag IsHighOpacityEnforced, false by default. It inherits, so setting it
 * on an element passes the value down to all descendants that have no value of their own; nothing
 * in this class acts on it.
 */
using System;
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
	public static class OpacityExtensions
	{
		public static readonly DependencyProperty IsHighOpacityEnforcedProperty =
		  DependencyProperty.RegisterAttached("IsHighOpacityEnforced", typeof(Boolean), typeof(OpacityExtensions),
			new FrameworkPropertyMetadata(defaultValue: false, flags: FrameworkPropertyMetadataOptions.Inherits));

		public static void SetIsHighOpacityEnforced(DependencyObject element, Boolean value) =>
		  element.SetValue(IsHighOpacityEnforcedProperty, value);

		public static Boolean GetIsHighOpacityEnforced(DependencyObject element) =>
		  (Boolean)element.GetValue(IsHighOpacityEnforcedProperty);
	}
}
