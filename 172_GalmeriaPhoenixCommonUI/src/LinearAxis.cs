/*
 * A WPF linear axis whose model is a LinearAxisImplementation, set in the constructor.
 */
using OxyPlot;
using OxyPlot.Axes;

namespace Galmeria.Phoenix.CommonUI
{
    public class LinearAxis : AxisBase
    {
        public LinearAxis() : base()
        {
            InternalAxis = new LinearAxisImplementation();
        }
    }
}
