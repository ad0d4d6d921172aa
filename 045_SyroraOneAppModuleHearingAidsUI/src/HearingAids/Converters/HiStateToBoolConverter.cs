/*
 * Tests a bound HiState against ExpectedState for visibility or enabled bindings, with Inverted
 * flipping the match to a mismatch. It acts as its own markup extension.
 */
using System;
using System.Globalization;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids.Overview;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids.Converters;

[AcceptEmptyServiceProvider]
public sealed class HiStateToBoolConverter : IValueConverter, IMarkupExtension
{
	public HiState ExpectedState { get; set; }
	public bool Inverted { get; set; }
	
	public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
	{
		// Inverted is not a plain negation. A null or non-HiState value gives false in both modes.
		return Inverted 
			? value is HiState state && state != ExpectedState
			: value is HiState state2 && state2 == ExpectedState;
		
	}
	
	public object ConvertBack(
		object? value,
		Type targetType,
		object parameter,
		CultureInfo culture
	) => throw new NotSupportedException("One way converter");

	public object ProvideValue(IServiceProvider serviceProvider) => this;
}
