namespace Syrora.SoundStudio.UI.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Defines a toggle button for a split view pane.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class SplitViewButton : ToggleButton
    {
        /// <summary>
        /// Identifies the <see cref="Icon" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(IconElement), typeof(SplitViewButton), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="CompactItemWidth" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty CompactItemWidthProperty =
            DependencyProperty.Register("CompactItemWidth", typeof(double), typeof(SplitViewButton), new PropertyMetadata(48.0));

        /// <summary>
        /// Identifies the <see cref="CompactItemHeight" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty CompactItemHeightProperty =
            DependencyProperty.Register("CompactItemHeight", typeof(double), typeof(SplitViewButton), new PropertyMetadata(48.0));

        /// <summary>
        /// Identifies the <see cref="IsExpanded" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(SplitViewButton), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="CheckedBackgroundOpacity" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckedBackgroundOpacityProperty =
            DependencyProperty.Register("CheckedBackgroundOpacity", typeof(double), typeof(SplitViewButton), new PropertyMetadata(1.0));

        /// <summary>
        /// Initializes a new instance of the <see cref="SplitViewButton"/> class.
        /// </summary>
        public SplitViewButton()
        {
            // Tells WPF to look up the theme style keyed to this type instead of the ToggleButton
            // style, so the icon and compact or expanded layout come from that template.
            DefaultStyleKey = typeof(SplitViewButton);
        }

        /// <summary>
        /// Gets or sets the item icon.
        /// </summary>
        /// <value>
        /// The item icon.
        /// </value>
        public IconElement Icon
        {
            get { return (IconElement)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width for a split view pane item in compact mode.
        /// </summary>
        /// <value>
        /// The width for a split view pane item in compact mode.
        /// </value>
        public double CompactItemWidth
        {
            get { return (double)GetValue(CompactItemWidthProperty); }
            set { SetValue(CompactItemWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the height for a split view pane item in compact mode.
        /// </summary>
        /// <value>
        /// The height for a split view pane item in compact mode.
        /// </value>
        public double CompactItemHeight
        {
            get { return (double)GetValue(CompactItemHeightProperty); }
            set { SetValue(CompactItemHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SplitViewButton"/> is expanded.
        /// </summary>
        /// <value>
        ///   <c>true</c> if expanded; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// Determines whether the pane is in an expanded or compact state.
        /// </remarks>
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the opacity of the background when <see cref="ToggleButton.IsChecked"/> is <c>true</c>.
        /// </summary>
        /// <value>
        /// The background opacity value when <see cref="ToggleButton.IsChecked"/> is <c>true</c>.
        /// </value>
        /// <remarks>
        /// This property functions like the Opacity property, except that it applies only to the color in the <see cref="Control.Background"/> brush of the element.
        /// </remarks>
        public double CheckedBackgroundOpacity
        {
            get { return (double)GetValue(CheckedBackgroundOpacityProperty); }
            set { SetValue(CheckedBackgroundOpacityProperty, value); }
        }

        /// <summary>
        /// Suppresses the default toggling of <see cref="ToggleButton.IsChecked"/> on click.
        /// </summary>
        protected override void OnToggle()
        {
        }
    }
}
