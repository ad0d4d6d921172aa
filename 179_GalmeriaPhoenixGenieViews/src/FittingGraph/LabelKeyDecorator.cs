/*
 * Base label-key decorator; it returns every key unchanged.
 */
namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class LabelKeyDecorator
    {
        public virtual string Decorate(string labelKey)
        {
            return labelKey;
        }
    }
}
