/*
 * Adds three dependency properties to HeaderedOptions that describe a second set of items: a
 * source, an item template and a container style selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
	public class ExtendedHeaderedOptions : HeaderedOptions
	{
		/// <summary>
		/// Each of the three properties has no change callback, and nothing in this class reads it,
		/// so what it does depends on the template or code that binds to it.
		/// </summary>
		public static readonly DependencyProperty AlternativeItemTemplateProperty = DependencyProperty.Register(
			nameof(AlternativeItemTemplate),
			typeof(DataTemplate),
			typeof(ExtendedHeaderedOptions),
			new PropertyMetadata(default));

		public DataTemplate AlternativeItemTemplate
		{
			get => (DataTemplate)this.GetValue(AlternativeItemTemplateProperty);
			set => this.SetValue(AlternativeItemTemplateProperty, value);
		}

		/// <summary>
		/// Typed as object rather than IEnumerable, so the property itself accepts any value.
		/// </summary>
		public static readonly DependencyProperty AlternativeItemsSourceProperty = DependencyProperty.Register(
			nameof(AlternativeItemsSource),
			typeof(object),
			typeof(ExtendedHeaderedOptions),
			new PropertyMetadata(default));

		public object AlternativeItemsSource
		{
			get => this.GetValue(AlternativeItemsSourceProperty);
			set => this.SetValue(AlternativeItemsSourceProperty, value);
		}

		public static readonly DependencyProperty AlternativeItemContainerStyleSelectorProperty = DependencyProperty.Register(
			nameof(AlternativeItemContainerStyleSelector),
			typeof(StyleSelector),
			typeof(ExtendedHeaderedOptions),
			new PropertyMetadata(default));

		public StyleSelector AlternativeItemContainerStyleSelector
		{
			get => (StyleSelector)this.GetValue(AlternativeItemContainerStyleSelectorProperty);
			set => this.SetValue(AlternativeItemContainerStyleSelectorProperty, value);
		}
	}
}
