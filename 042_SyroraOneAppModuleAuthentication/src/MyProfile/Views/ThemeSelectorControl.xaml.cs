/*
 * Exposes a content view whose selected theme choice is a two-way bindable property, so bound data
 * both feeds and receives the current choice.
 */
#nullable disable
namespace Syrora.OneApp.Module.Authentication.UI.Flows.MyProfile.Views;

using Bindables.Maui;
using global::Microsoft.Maui.Controls;
using global::Microsoft.Maui.Controls.Xaml;
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Collections.ObjectModel;
using global::System.Collections.Specialized;
using global::System.ComponentModel;
using global::System.Diagnostics;
using global::System.Diagnostics.CodeAnalysis;
using global::System.Globalization;
using global::System.Linq;
using global::Syrora.OneApp.Lib.UI.Core.AppThemes;
using global::Syrora.OneApp.Lib.UI.Translations;

public sealed partial class ThemeSelectorControl : global::Microsoft.Maui.Controls.ContentView
{
	/// <summary>
	/// The Bindables attribute generates this field's registration and its wrapper property; TwoWay
	/// sends changes made inside the control back to the bound source by default.
	/// </summary>
	[BindableProperty(typeof(global::Syrora.OneApp.Lib.UI.Core.AppThemes.ThemeChoice), BindingMode = BindingMode.TwoWay)]
	public static readonly BindableProperty SelectedThemeProperty;

	public ThemeSelectorControl()
	{
		// Builds the child elements declared in the view's markup.
		InitializeComponent();
	}
}
