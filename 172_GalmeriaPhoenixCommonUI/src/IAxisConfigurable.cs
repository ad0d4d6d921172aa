/*
 * Internal axis settings: whether the axis is shown, and its minimum width.
 */
namespace Galmeria.Phoenix.CommonUI
{
    internal interface IAxisConfigurable
    {
        bool ShowAxis {get;set;}

        double MinWidth { get; set; }
    }
}
