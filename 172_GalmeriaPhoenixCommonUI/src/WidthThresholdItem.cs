/*
 * Describes one width threshold for WidthThresholdBehaviour. It is a dependency object, so
 * Threshold and Command can be bound in XAML. The behaviour reads Command and Threshold, and it
 * executes Command with its own true or false argument rather than CommandParameter.
 */
using System.Windows;
using System.Windows.Input;

namespace Galmeria.Phoenix.CommonUI
{
    public class WidthThresholdItem : DependencyObject, ICommandSource
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(WidthThresholdItem), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(WidthThresholdItem), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(WidthThresholdItem), new PropertyMetadata(null));

        /// <summary>
        /// Threshold defaults to 0.0, so an item with no threshold set treats any positive width as
        /// above it.
        /// </summary>
        public static readonly DependencyProperty ThresholdProperty =
            DependencyProperty.Register("Threshold", typeof(double), typeof(WidthThresholdItem), new PropertyMetadata(0.0));

        public double Threshold
        {
            get { return (double)this.GetValue(ThresholdProperty); }
            set { this.SetValue(ThresholdProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)this.GetValue(CommandProperty); }
            set { this.SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return this.GetValue(CommandParameterProperty); }
            set { this.SetValue(CommandParameterProperty, value); }
        }

        public IInputElement CommandTarget
        {
            get { return (IInputElement)this.GetValue(CommandTargetProperty); }
            set { this.SetValue(CommandTargetProperty, value); }
        }
    }
}
