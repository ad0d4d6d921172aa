/*
 * Adds brushes, an opacity flag and corner radii to ButtonContentControl, mainly for checked,
 * mouse-over and disabled states. Each value is a plain dependency property with no change
 * callback, and nothing in this class reads them. Any visual effect depends on styles or templates
 * that bind to them. The CLR properties only wrap GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieCustomControls
{
    public class GenieButtonContentControl : ButtonContentControl
    {
        /// <summary>
        /// Each brush property defaults to null, meaning unset.
        /// </summary>
        public static readonly DependencyProperty PressedBorderBrushProperty =
            DependencyProperty.Register("PressedBorderBrush", typeof(Brush), typeof(GenieButtonContentControl), new PropertyMetadata(null));

        /// <summary>
        /// The outer-border brushes are one family, one for each state: normal, mouse-over,
        /// disabled, pressed, checked and the two combined states.
        /// </summary>
        public static readonly DependencyProperty NormalOuterBorderBrushProperty =
            DependencyProperty.Register("NormalOuterBorderBrush", typeof(Brush), typeof(GenieButtonContentControl), new PropertyMetadata(null));

        public static readonly DependencyProperty MouseOverOuterBorderBrushProperty =
            DependencyProperty.Register("MouseOverOuterBorderBrush", typeof(Brush), typeof(GenieButtonContentControl), new PropertyMetadata(null));

        public static readonly DependencyProperty DisabledOuterBorderBrushProperty =
            DependencyProperty.Register("DisabledOuterBorderBrush", typeof(Brush), typeof(GenieButtonContentControl), new PropertyMetadata(null));

        public static readonly DependencyProperty PressedOuterBorderBrushProperty =
            DependencyProperty.Register("PressedOuterBorderBrush", typeof(Brush), typeof(GenieButtonContentControl), new PropertyMetadata(null));

        public static readonly DependencyProperty CheckedOuterBorderBrushProperty =
            DependencyProperty.Register("CheckedOuterBorderBrush", typeof(Brush), typeof(GenieButtonContentControl), new PropertyMetadata(null));

        /// <summary>
        /// The "AndChecked" and "CheckedAnd" properties cover state combinations separately from
        /// the single-state brushes above them, so a style can treat each combination on its own.
        /// </summary>
        public static readonly DependencyProperty MouseOverAndCheckedBackgroundProperty =
            DependencyProperty.Register("MouseOverAndCheckedBackground", typeof(Brush), typeof(GenieButtonContentControl), new PropertyMetadata(null));

        public static readonly DependencyProperty MouseOverAndCheckedBorderBrushProperty =
            DependencyProperty.Register("MouseOverAndCheckedBorderBrush", typeof(Brush), typeof(GenieButtonContentControl), new PropertyMetadata(null));

        public static readonly DependencyProperty MouseOverAndCheckedOuterBorderBrushProperty =
            DependencyProperty.Register("MouseOverAndCheckedOuterBorderBrush", typeof(Brush), typeof(GenieButtonContentControl), new PropertyMetadata(null));

        /// <summary>
        /// The name registered here is "CheckedAndDisabledBackground", which is what XAML and
        /// bindings use and what matches the CLR property; the field name itself plays no part in
        /// lookup.
        /// </summary>
        public static readonly DependencyProperty CheckedAndDisabledBackgroundBackgroundProperty =
            DependencyProperty.Register("CheckedAndDisabledBackground", typeof(Brush), typeof(GenieButtonContentControl), new PropertyMetadata(null));

        public static readonly DependencyProperty CheckedAndDisabledBorderBrushProperty =
            DependencyProperty.Register("CheckedAndDisabledBorderBrush", typeof(Brush), typeof(GenieButtonContentControl), new PropertyMetadata(null));

        public static readonly DependencyProperty CheckedAndDisabledOuterBorderBrushProperty =
            DependencyProperty.Register("CheckedAndDisabledOuterBorderBrush", typeof(Brush), typeof(GenieButtonContentControl), new PropertyMetadata(null));

        public static readonly DependencyProperty CheckedAndDisabledForegroundProperty =
            DependencyProperty.Register("CheckedAndDisabledForeground", typeof(Brush), typeof(GenieButtonContentControl), new PropertyMetadata(null));

        /// <summary>
        /// The only bool property here. It defaults to false, so a low opacity in the
        /// checked-and-disabled state has to be turned on explicitly.
        /// </summary>
        public static readonly DependencyProperty CheckedAndDisabledLowOpacityProperty =
            DependencyProperty.Register("CheckedAndDisabledLowOpacity", typeof(bool), typeof(GenieButtonContentControl), new PropertyMetadata(false));

        /// <summary>
        /// The three CornerRadius properties default to all-zero radii, which gives square corners
        /// until a style sets them.
        /// </summary>
        public static readonly DependencyProperty NormalOuterCornerRadiusProperty =
            DependencyProperty.Register("NormalOuterCornerRadius", typeof(CornerRadius), typeof(GenieButtonContentControl), new PropertyMetadata(default(CornerRadius)));

        public static readonly DependencyProperty NormalFillCornerRadiusProperty =
            DependencyProperty.Register("NormalFillCornerRadius", typeof(CornerRadius), typeof(GenieButtonContentControl), new PropertyMetadata(default(CornerRadius)));

        public static readonly DependencyProperty DisabledFillCornerRadiusProperty =
            DependencyProperty.Register("DisabledFillCornerRadius", typeof(CornerRadius), typeof(GenieButtonContentControl), new PropertyMetadata(default(CornerRadius)));

        /// <summary>
        /// XAML and bindings set the dependency property directly without calling this setter, so
        /// logic added to any of these accessors would be skipped.
        /// </summary>
        public Brush PressedBorderBrush
        {
            get => (Brush)GetValue(PressedBorderBrushProperty);
            set => SetValue(PressedBorderBrushProperty, value);
        }

        public Brush NormalOuterBorderBrush
        {
            get => (Brush)GetValue(NormalOuterBorderBrushProperty);
            set => SetValue(NormalOuterBorderBrushProperty, value);
        }

        public Brush MouseOverOuterBorderBrush
        {
            get => (Brush)GetValue(MouseOverOuterBorderBrushProperty);
            set => SetValue(MouseOverOuterBorderBrushProperty, value);
        }

        public Brush DisabledOuterBorderBrush
        {
            get => (Brush)GetValue(DisabledOuterBorderBrushProperty);
            set => SetValue(DisabledOuterBorderBrushProperty, value);
        }

        /// <summary>
        /// Read back through the registered field; the cast in each getter relies on the registered
        /// type, here Brush.
        /// </summary>
        public Brush PressedOuterBorderBrush
        {
            get => (Brush)GetValue(PressedOuterBorderBrushProperty);
            set => SetValue(PressedOuterBorderBrushProperty, value);
        }

        public Brush CheckedOuterBorderBrush
        {
            get => (Brush)GetValue(CheckedOuterBorderBrushProperty);
            set => SetValue(CheckedOuterBorderBrushProperty, value);
        }
        
        public Brush MouseOverAndCheckedBackground
        {
            get => (Brush)GetValue(MouseOverAndCheckedBackgroundProperty);
            set => SetValue(MouseOverAndCheckedBackgroundProperty, value);
        }

        public Brush MouseOverAndCheckedBorderBrush
        {
            get => (Brush)GetValue(MouseOverAndCheckedBorderBrushProperty);
            set => SetValue(MouseOverAndCheckedBorderBrushProperty, value);
        }

        public Brush MouseOverAndCheckedOuterBorderBrush
        {
            get => (Brush)GetValue(MouseOverAndCheckedOuterBorderBrushProperty);
            set => SetValue(MouseOverAndCheckedOuterBorderBrushProperty, value);
        }
       
        /// <summary>
        /// Backed by the field whose name repeats "Background"; the property and its registration
        /// still share the name CheckedAndDisabledBackground.
        /// </summary>
        public Brush CheckedAndDisabledBackground
        {
            get => (Brush)GetValue(CheckedAndDisabledBackgroundBackgroundProperty);
            set => SetValue(CheckedAndDisabledBackgroundBackgroundProperty, value);
        }

        public Brush CheckedAndDisabledBorderBrush
        {
            get => (Brush)GetValue(CheckedAndDisabledBorderBrushProperty);
            set => SetValue(CheckedAndDisabledBorderBrushProperty, value);
        }

        public Brush CheckedAndDisabledOuterBorderBrush
        {
            get => (Brush)GetValue(CheckedAndDisabledOuterBorderBrushProperty);
            set => SetValue(CheckedAndDisabledOuterBorderBrushProperty, value);
        }

        public Brush CheckedAndDisabledForeground
        {
            get => (Brush)GetValue(CheckedAndDisabledForegroundProperty);
            set => SetValue(CheckedAndDisabledForegroundProperty, value);
        }

        /// <summary>
        /// Unboxes to bool, which is safe because the metadata default is false and never null.
        /// </summary>
        public bool CheckedAndDisabledLowOpacity
        {
            get => (bool)GetValue(CheckedAndDisabledLowOpacityProperty);
            set => SetValue(CheckedAndDisabledLowOpacityProperty, value);
        }

        /// <summary>
        /// Outer and fill radii are separate properties, so an outer border and its inner fill can
        /// be rounded differently.
        /// </summary>
        public CornerRadius NormalOuterCornerRadius
        {
            get => (CornerRadius)GetValue(NormalOuterCornerRadiusProperty);
            set => SetValue(NormalOuterCornerRadiusProperty, value);
        }

        public CornerRadius NormalFillCornerRadius
        {
            get => (CornerRadius)GetValue(NormalFillCornerRadiusProperty);
            set => SetValue(NormalFillCornerRadiusProperty, value);
        }

        /// <summary>
        /// Only the fill has a radius of its own for the disabled state; no disabled outer radius
        /// is declared.
        /// </summary>
        public CornerRadius DisabledFillCornerRadius
        {
            get => (CornerRadius)GetValue(DisabledFillCornerRadiusProperty);
            set => SetValue(DisabledFillCornerRadiusProperty, value);
        }
    }
}
