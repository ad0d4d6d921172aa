/*
 * Optional label minimum, maximum and step for an axis; each is nullable, so any of the three may
 * be absent.
 */
using System;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IAxisLabelConfigurable
    {
        Nullable<double> LabelMinimum {get;set;}
        Nullable<double> LabelMaximum {get;set;}
        Nullable<double> LabelStep { get; set; }
    }
}
