/*
 * Attached dependency properties that let any DependencyObject carry validation settings. These
 * are Min and Max bounds, a list of Constraint objects, an error group name and a
 * ConstraintErrorsContainer. Each property has the static Get and Set pair that WPF needs for
 * attached-property syntax in XAML. Nothing here runs a constraint. The values are only stored on
 * the element for other code to read.
 */
using System.Collections.Generic;
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    public static class ConstraintExtensions
    {
        /// <summary>
        /// Min and Max both default to 0.0, so an element with neither set reads back a range from
        /// 0 to 0.
        /// </summary>
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.RegisterAttached("Min", typeof(double), typeof(ConstraintExtensions), new PropertyMetadata(0.0));
        public static void SetMin(DependencyObject element, double value) => element.SetValue(MinProperty, value);

        public static double GetMin(DependencyObject element) => (double)element.GetValue(MinProperty);

        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.RegisterAttached("Max", typeof(double), typeof(ConstraintExtensions), new PropertyMetadata(0.0));
        public static void SetMax(DependencyObject element, double value) => element.SetValue(MaxProperty, value);

        public static double GetMax(DependencyObject element) => (double)element.GetValue(MaxProperty);

        /// <summary>
        /// Typed as List&lt;Constraint&gt;, so a ConstraintCollection instance can be stored here.
        /// Defaults to null, so readers must treat a missing list as "no constraints".
        /// </summary>
        public static readonly DependencyProperty ConstraintsProperty =
            DependencyProperty.RegisterAttached("Constraints", typeof(List<Constraint>), typeof(ConstraintExtensions), new PropertyMetadata(null));
        public static void SetConstraints(DependencyObject element, List<Constraint> value) => element.SetValue(ConstraintsProperty, value);

        public static List<Constraint> GetConstraints(DependencyObject element) => (List<Constraint>)element.GetValue(ConstraintsProperty);


        /// <summary>
        /// A plain string key with a null default. Elements that share the same value can be looked
        /// up together.
        /// </summary>
        public static readonly DependencyProperty ErrorGroupProperty =
            DependencyProperty.RegisterAttached("ErrorGroup", typeof(string), typeof(ConstraintExtensions), new PropertyMetadata(null));
        public static void SetErrorGroup(DependencyObject element, string value) => element.SetValue(ErrorGroupProperty, value);

        public static string GetErrorGroup(DependencyObject element) => (string)element.GetValue(ErrorGroupProperty);

        /// <summary>
        /// Defaults to null, and no container is created automatically. GetErrors returns null
        /// until SetErrors has been called for the element.
        /// </summary>
        public static readonly DependencyProperty ErrorsProperty =
            DependencyProperty.RegisterAttached("Errors", typeof(ConstraintErrorsContainer), typeof(ConstraintExtensions), new PropertyMetadata(null));
        public static void SetErrors(DependencyObject element, ConstraintErrorsContainer value) => element.SetValue(ErrorsProperty, value);

        public static ConstraintErrorsContainer GetErrors(DependencyObject element) => (ConstraintErrorsContainer)element.GetValue(ErrorsProperty);
    }
}
