/*
 * Exposes a read-only IsMultiline flag that is true when the TextBlock's text is laid out on more
 * than one line. It reads TextBlock's non-public LineCount through reflection once the control has
 * loaded and again on each size change, because wrapping can change whenever the width does.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
	public class ExtendedTextBlock: TextBlock
	{
		/// <summary>
		/// Name of the non-public TextBlock instance property that holds the number of laid-out
		/// lines.
		/// </summary>
		private const string LineCountPropertyName = "LineCount";

		/// <summary>
		/// Registered read-only, so only this class can set it through the key, while bindings and
		/// triggers can still read IsMultiline.
		/// </summary>
		private static readonly DependencyPropertyKey IsMultilinePropertyKey = DependencyProperty.RegisterReadOnly(
			nameof(IsMultiline),
			typeof(bool),
			typeof(ExtendedTextBlock),
			new PropertyMetadata(false));

		public static readonly DependencyProperty IsMultilineProperty = IsMultilinePropertyKey.DependencyProperty;

		public bool IsMultiline
		{
			get => (bool)GetValue(IsMultilineProperty);
			private set => SetValue(IsMultilinePropertyKey, value);
		}

		public ExtendedTextBlock()
		{
			// The weak event manager holds these handlers weakly, so the subscriptions do not keep
			// the control alive.
			WeakEventManager<ExtendedTextBlock, RoutedEventArgs>.AddHandler(this, nameof(Loaded), OnLoaded);
			WeakEventManager<ExtendedTextBlock, SizeChangedEventArgs>.AddHandler(this, nameof(SizeChanged), OnSizeChanged);
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateIsMultiline();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			UpdateIsMultiline();
		}

		private void UpdateIsMultiline()
		{
			var lineCountPropertyInfo = GetPrivatePropertyInfo(typeof(TextBlock), LineCountPropertyName);
			// A count of 2 or more sets the flag, while 0 or 1 clears it.
			var lineCount = (int)lineCountPropertyInfo.GetValue(this);
			this.IsMultiline = lineCount > 1;
		}

		private static PropertyInfo GetPrivatePropertyInfo(Type type, string propertyName)
		{
			// The search looks only at non-public instance properties and returns the first one
			// whose name matches exactly.
			return type.GetProperties(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty)
				.FirstOrDefault(propInfo => propInfo.Name == propertyName);
		}
	}
}
