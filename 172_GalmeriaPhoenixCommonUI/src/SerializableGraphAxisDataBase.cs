using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// The part of a graph axis that configuration files give (<see cref="GraphAxisConfiguration"/>): its kind,
    /// range, steps and the range and step of its labels; change-notifying for the graph bound to it.
    /// </summary>
    [Serializable]
    public class SerializableGraphAxisData : PhoenixLanguageAwareBase, IAxisLabelConfigurable
    {
        public AxisType AxisType
        {
            get { return GetBackingValue<AxisType>(); }
            set
            {
                // The graph (PhoenixGraphBase) rebuilds its axes when the kind changes.
                if (SetBackingValue(value))
                {
                    AxisTypeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>Raised when <see cref="AxisType"/> changes.</summary>
        [field: NonSerialized]
        public event EventHandler AxisTypeChanged;

        public double Minimum
        {
            get { return GetBackingValue<double>(); }
            set { SetBackingValue(value); }
        }

        public double Maximum
        {
            get { return GetBackingValue<double>(); }
            set { SetBackingValue(value); }
        }

        public double? MajorStep // optional (null: the axis' own step), as the graph and AxisData treat it
        {
            get { return GetBackingValue<double?>(); }
            set { SetBackingValue(value); }
        }

        public double? MinorStep // optional (null: the axis' own step), as the graph and AxisData treat it
        {
            get { return GetBackingValue<double?>(); }
            set { SetBackingValue(value); }
        }

        public double? LabelMinimum
        {
            get { return GetBackingValue<double?>(); }
            set { SetBackingValue(value); }
        }

        public double? LabelMaximum
        {
            get { return GetBackingValue<double?>(); }
            set { SetBackingValue(value); }
        }

        public double? LabelStep
        {
            get { return GetBackingValue<double?>(); }
            set { SetBackingValue(value); }
        }
    }
}
