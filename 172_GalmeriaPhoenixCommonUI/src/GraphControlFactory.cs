/*
 * A ControlFactory that adds only dependency properties for graph views: three view names, header
 * and selector settings, a title and four side-specific visibilities. Every CLR property is a thin
 * GetValue/SetValue wrapper, so values can come from XAML, styles or bindings. Nothing in this
 * class reads the values itself.
 */
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    public class GraphControlFactory : ControlFactory
    {
        /// <summary>
        /// The three view names default to null until they are set in markup or code.
        /// </summary>
        public static readonly DependencyProperty LeftGraphViewNameProperty =
                            DependencyProperty.Register("LeftGraphViewName", typeof(string), typeof(GraphControlFactory),
                            new PropertyMetadata(null));

        public static readonly DependencyProperty RightGraphViewNameProperty =
            DependencyProperty.Register("RightGraphViewName", typeof(string), typeof(GraphControlFactory),
            new PropertyMetadata(null));

        public static readonly DependencyProperty GraphSelectorViewNameProperty =
          DependencyProperty.Register("GraphSelectorViewName", typeof(string), typeof(GraphControlFactory),
          new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true, so reads return true unless the property is explicitly set to false.
        /// </summary>
        public static readonly DependencyProperty OverrideHeaderVisibilityProperty =
                                    DependencyProperty.Register("OverrideHeaderVisibility", typeof(bool), typeof(ControlFactory),
                                    new PropertyMetadata(true));

        /// <summary>
        /// Defaults to Visible, so the selector shows unless it is set to Hidden or Collapsed.
        /// </summary>
        public static readonly DependencyProperty SelectorVisibilityProperty =
                           DependencyProperty.Register("SelectorVisibility", typeof(Visibility), typeof(ControlFactory),
                           new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Title text, null until set.
        /// </summary>
        public static readonly DependencyProperty GraphTitleProperty =
                   DependencyProperty.Register("GraphTitle", typeof(string), typeof(ControlFactory),
                   new PropertyMetadata(null));

        /// <summary>
        /// The left and right Cochlear visibilities start Collapsed, so they take no layout space
        /// unless set to Visible.
        /// </summary>
        public static readonly DependencyProperty LeftCochlearVisibilityProperty =
                            DependencyProperty.Register("LeftCochlearVisibility", typeof(Visibility), typeof(ControlFactory),
                            new PropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty RightCochlearVisibilityProperty =
                           DependencyProperty.Register("RightCochlearVisibility", typeof(Visibility), typeof(ControlFactory),
                           new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// The Cros visibilities also start Collapsed.
        /// </summary>
        public static readonly DependencyProperty LeftCrosVisibilityProperty =
                            DependencyProperty.Register("LeftCrosVisibility", typeof(Visibility), typeof(ControlFactory),
                            new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty RightCrosVisibilityProperty =
                            DependencyProperty.Register("RightCrosVisibility", typeof(Visibility), typeof(ControlFactory),
                            new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// SetValue rejects values that are not of the registered type, so the casts in these
        /// getters cannot fail; an unset property returns its metadata default.
        /// </summary>
        public string LeftGraphViewName
        {
            get { return (string)GetValue(LeftGraphViewNameProperty); }
            set { SetValue(LeftGraphViewNameProperty, value); }
        }

        public string RightGraphViewName
        {
            get { return (string)GetValue(RightGraphViewNameProperty); }
            set { SetValue(RightGraphViewNameProperty, value); }
        }

        public string GraphSelectorViewName
        {
            get { return (string)GetValue(GraphSelectorViewNameProperty); }
            set { SetValue(GraphSelectorViewNameProperty, value); }
        }

        public bool OverrideHeaderVisibility
        {
            get { return (bool)GetValue(OverrideHeaderVisibilityProperty); }
            set { SetValue(OverrideHeaderVisibilityProperty, value); }
        }

        /// <summary>
        /// Typed as Visibility rather than bool, so a binding can choose Hidden, which keeps layout
        /// space, as well as Collapsed, which does not.
        /// </summary>
        public Visibility SelectorVisibility
        {
            get { return (Visibility)GetValue(SelectorVisibilityProperty); }
            set { SetValue(SelectorVisibilityProperty, value); }
        }

        public string GraphTitle
        {
            get { return (string)GetValue(GraphTitleProperty); }
            set { SetValue(GraphTitleProperty, value); }
        }

        public Visibility LeftCochlearVisibility
        {
            get { return (Visibility)GetValue(LeftCochlearVisibilityProperty); }
            set { SetValue(LeftCochlearVisibilityProperty, value); }
        }

        public Visibility RightCochlearVisibility
        {
            get { return (Visibility)GetValue(RightCochlearVisibilityProperty); }
            set { SetValue(RightCochlearVisibilityProperty, value); }
        }

        public Visibility LeftCrosVisibility
        {
            get { return (Visibility)GetValue(LeftCrosVisibilityProperty); }
            set { SetValue(LeftCrosVisibilityProperty, value); }
        }

        public Visibility RightCrosVisibility
        {
            get { return (Visibility)GetValue(RightCrosVisibilityProperty); }
            set { SetValue(RightCrosVisibilityProperty, value); }
        }
    }
}
