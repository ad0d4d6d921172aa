/*
 * Appends a dot and the side's enum name to every label key, so keys differ per side.
 */
namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class SideLabelKeyDecorator : LabelKeyDecorator
    {
        private readonly StrictSide side;

        public SideLabelKeyDecorator(StrictSide side)
        {
            this.side = side;
        }

        public override string Decorate(string labelKey)
        {
            return labelKey + "." + side.ToString();
        }
    }
}
