namespace Galmeria.Phoenix.CommonUI
{
	using System;
	using System.Windows;
	using System.Windows.Media;

	using OxyPlot;
	using OxyPlot.Annotations;

	using OxyPlot.Wpf;

	/// <summary>
	/// Provides a vertical/horizontal line annotation for an OxyPlot model.
	/// </summary>
	/// <seealso cref="OxyPlot.Wpf.LineAnnotation"/>
	public class LineAnnotation : OxyPlot.Wpf.LineAnnotation
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LineAnnotation"/> class.
		/// </summary>
		public LineAnnotation()
		{
			// Installs the OxyPlot model that reports its own X and Y as a data point. Then it
			// pushes the default ActualLineStyle into LineStyle, because no change callback runs
			// for a default value.
			this.InternalAnnotation = new LineAnnotationImplementation();
			this.UpdateLineStyle();
		}

		/// <summary>
		/// Hidden with a private setter. The colour comes only from Stroke and Opacity.
		/// </summary>
		public new Color Color { get { return base.Color; } private set { base.Color = value; } }

		/// <summary>
		/// The Stroke Dependency Property.
		/// </summary>
		public static readonly DependencyProperty StrokeProperty =
			DependencyProperty.Register("Stroke", typeof(Color), typeof(LineAnnotation),
				new PropertyMetadata(default(Color), OnStrokeChanged));

		/// <summary>
		/// Gets or sets the Stroke.
		/// </summary>
		public Color Stroke
		{
			get { return (Color)GetValue(StrokeProperty); }
			set { SetValue(StrokeProperty, value); }
		}

		private static void OnStrokeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((LineAnnotation)d).UpdateColor();
		}

		/// <summary>
		/// The Thickness Dependency Property.
		/// </summary>
		public static readonly DependencyProperty ThicknessProperty =
			DependencyProperty.Register("Thickness", typeof(double), typeof(LineAnnotation),
				new PropertyMetadata(0.0, OnThicknessChanged));

		/// <summary>
		/// Gets or sets the Thickness.
		/// </summary>
		public double Thickness
		{
			get { return (double)GetValue(ThicknessProperty); }
			set { SetValue(ThicknessProperty, value); }
		}

		/// <summary>
		/// Thickness defaults to 0 without running this callback, so StrokeThickness keeps the base
		/// default until Thickness is set.
		/// </summary>
		private static void OnThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((LineAnnotation)d).UpdateThickness();
		}

		/// <summary>
		/// The ActualLineStyle Dependency Property.
		/// </summary>
		public static readonly DependencyProperty ActualLineStyleProperty =
			DependencyProperty.Register("ActualLineStyle", typeof(LineStyle), typeof(LineAnnotation),
				new PropertyMetadata(LineStyle.Solid, OnLineStyleChanged));

		/// <summary>
		/// Gets or sets the ActualLineStyle.
		/// </summary>
		public LineStyle ActualLineStyle
		{
			get { return (LineStyle)GetValue(ActualLineStyleProperty); }
			set { SetValue(ActualLineStyleProperty, value); }
		}

		private static void OnLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((LineAnnotation)d).UpdateLineStyle();
		}

		private void UpdateColor()
		{
			// Opacity 0..1 maps to alpha: 0.5 gives 127.5, which rounds to 128. Values outside
			// 0..1 throw OverflowException. Opacity is read only when Stroke changes, and Stroke's
			// own alpha is ignored.
			byte alpha = Convert.ToByte(this.Opacity * 255.0);
			this.Color = Color.FromArgb(alpha, this.Stroke.R, this.Stroke.G, this.Stroke.B);

		}

		private void UpdateThickness()
		{
			this.StrokeThickness = this.Thickness;
		}

		private void UpdateLineStyle()
		{
			this.LineStyle = this.ActualLineStyle;
		}

	}
}
