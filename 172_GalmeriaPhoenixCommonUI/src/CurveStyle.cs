/*
 * Pairs a curve type string with the Style for curves of that type; CurveStyleSelector compares
 * Curve.CurveType with CurveType to choose Style.
 */
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;
using JetBrains.Annotations;

namespace Galmeria.Phoenix.CommonUI
{
	public class CurveStyle : DependencyObject
	{
		/// <summary>
		///     Style property.
		/// </summary>
		public static readonly DependencyProperty StyleProperty =
			DependencyProperty.Register(
				"Style",
				typeof(Style),
				typeof(CurveStyle));

		public string CurveType { get; set; }

		public Style Style
		{
			get { return (Style)GetValue(StyleProperty); }
			set { SetValue(StyleProperty, value); }
		}
	}
}
