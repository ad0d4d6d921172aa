/*
 * A templated control that only holds values for picking a lower and an upper bound. These are two
 * limits for each bound, a step, the two current values, an absolute maximum, five display labels,
 * a read-only flag and a commit command. No change callbacks, coercion or validation are
 * registered, so the class enforces no relation between limits and values and never runs the
 * command. Everything it shows or does comes from the template and bindings that use these
 * properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Every property defaults to 0.0, an empty string, false or null. With all limits at 0.0, an
    /// unconfigured selector has a zero-width span for both bounds.
    /// </summary>
    public class RangeSelector : Control
    {
        /// <summary>
        /// Four independent limits, two for each bound, none checked against another. For example,
        /// LowerMinLimit 8 with LowerMaxLimit 5 is stored exactly as set.
        /// </summary>
        public static readonly DependencyProperty LowerMinLimitProperty =
            DependencyProperty.Register("LowerMinLimit", typeof(double),
                typeof(RangeSelector), new PropertyMetadata(0.0));

        public static readonly DependencyProperty LowerMaxLimitProperty =
            DependencyProperty.Register("LowerMaxLimit", typeof(double),
                typeof(RangeSelector), new PropertyMetadata(0.0));

        public static readonly DependencyProperty UpperMinLimitProperty =
            DependencyProperty.Register("UpperMinLimit", typeof(double),
                typeof(RangeSelector), new PropertyMetadata(0.0));

        public static readonly DependencyProperty UpperMaxLimitProperty =
            DependencyProperty.Register("UpperMaxLimit", typeof(double),
                typeof(RangeSelector), new PropertyMetadata(0.0));

        /// <summary>
        /// Step is stored unchecked; it defaults to 0.0, and zero or negative values are kept as
        /// given.
        /// </summary>
        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register("Step", typeof(double),
                typeof(RangeSelector), new PropertyMetadata(0.0));

        /// <summary>
        /// LowerValue and UpperValue are plain doubles with no coercion. Setting LowerValue to 12
        /// while LowerMaxLimit is 10 stores 12, and nothing stops LowerValue from exceeding
        /// UpperValue.
        /// </summary>
        public static readonly DependencyProperty LowerValueProperty =
            DependencyProperty.Register("LowerValue", typeof(double),
                typeof(RangeSelector), new PropertyMetadata(0.0));

        public static readonly DependencyProperty UpperValueProperty =
            DependencyProperty.Register("UpperValue", typeof(double),
                typeof(RangeSelector), new PropertyMetadata(0.0));

        /// <summary>
        /// The command is only held here; this class never calls Execute or CanExecute, so its
        /// users decide when values are committed.
        /// </summary>
        public static readonly DependencyProperty CommitValuesCommandProperty =
            DependencyProperty.Register("CommitValuesCommand", typeof(ICommand),
                typeof(RangeSelector), new PropertyMetadata(null));

        /// <summary>
        /// AbsoluteMaximum is a separate value with no link to UpperMaxLimit or any other limit.
        /// </summary>
        public static readonly DependencyProperty AbsoluteMaximumProperty =
            DependencyProperty.Register("AbsoluteMaximum", typeof(double),
                typeof(RangeSelector), new PropertyMetadata(0.0));

        /// <summary>
        /// Label strings default to an empty string rather than null, so text bindings get an empty
        /// string when a label is unset.
        /// </summary>
        public static readonly DependencyProperty LowerLimitLabelProperty =
            DependencyProperty.Register("LowerLimitLabel", typeof(string),
                typeof(RangeSelector), new PropertyMetadata(""));

        public static readonly DependencyProperty MiddleLabelProperty =
            DependencyProperty.Register("MiddleLabel", typeof(string),
                typeof(RangeSelector), new PropertyMetadata(""));

        public static readonly DependencyProperty UpperLimitLabelProperty =
            DependencyProperty.Register("UpperLimitLabel", typeof(string),
                typeof(RangeSelector), new PropertyMetadata(""));

        public static readonly DependencyProperty LowerValueLabelProperty =
            DependencyProperty.Register("LowerValueLabel", typeof(string),
                typeof(RangeSelector), new PropertyMetadata(""));

        public static readonly DependencyProperty UpperValueLabelProperty =
            DependencyProperty.Register("UpperValueLabel", typeof(string),
                typeof(RangeSelector), new PropertyMetadata(""));

        /// <summary>
        /// ValuesReadonly is only a flag stored for bindings; the LowerValue and UpperValue setters
        /// stay writable from code regardless of it.
        /// </summary>
        public static readonly DependencyProperty ValuesReadonlyProperty =
            DependencyProperty.Register("ValuesReadonly", typeof(bool),
                typeof(RangeSelector), new PropertyMetadata(false));

        public double LowerMinLimit
        {
            get => (double)GetValue(LowerMinLimitProperty);
            set => SetValue(LowerMinLimitProperty, value);
        }

        public double LowerMaxLimit
        {
            get => (double)GetValue(LowerMaxLimitProperty);
            set => SetValue(LowerMaxLimitProperty, value);
        }

        public double UpperMinLimit
        {
            get => (double)GetValue(UpperMinLimitProperty);
            set => SetValue(UpperMinLimitProperty, value);
        }

        public double UpperMaxLimit
        {
            get => (double)GetValue(UpperMaxLimitProperty);
            set => SetValue(UpperMaxLimitProperty, value);
        }

        public double Step
        {
            get => (double)GetValue(StepProperty);
            set => SetValue(StepProperty, value);
        }

        public double LowerValue
        {
            get => (double)GetValue(LowerValueProperty);
            set => SetValue(LowerValueProperty, value);
        }

        public double UpperValue
        {
            get => (double)GetValue(UpperValueProperty);
            set => SetValue(UpperValueProperty, value);
        }

        public ICommand CommitValuesCommand
        {
            get => (ICommand)GetValue(CommitValuesCommandProperty);
            set => SetValue(CommitValuesCommandProperty, value);
        }

        public double AbsoluteMaximum
        {
            get => (double)GetValue(AbsoluteMaximumProperty);
            set => SetValue(AbsoluteMaximumProperty, value);
        }

        public string LowerLimitLabel
        {
            get => (string)GetValue(LowerLimitLabelProperty);
            set => SetValue(LowerLimitLabelProperty, value);
        }

        public string MiddleLabel
        {
            get => (string)GetValue(MiddleLabelProperty);
            set => SetValue(MiddleLabelProperty, value);
        }

        public string UpperLimitLabel
        {
            get => (string)GetValue(UpperLimitLabelProperty);
            set => SetValue(UpperLimitLabelProperty, value);
        }

        public string LowerValueLabel
        {
            get => (string)GetValue(LowerValueLabelProperty);
            set => SetValue(LowerValueLabelProperty, value);
        }

        public string UpperValueLabel
        {
            get => (string)GetValue(UpperValueLabelProperty);
            set => SetValue(UpperValueLabelProperty, value);
        }

        public bool ValuesReadonly
        {
            get => (bool)GetValue(ValuesReadonlyProperty);
            set => SetValue(ValuesReadonlyProperty, value);
        }
    }
}
