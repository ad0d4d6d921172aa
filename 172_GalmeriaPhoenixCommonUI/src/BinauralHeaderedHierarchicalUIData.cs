/*
 * Closes BinauralItem over HierarchicalUIData and adds no members of its own.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public class BinauralHeaderedHierarchicalUIData : BinauralItem<HierarchicalUIData>
    {
        public BinauralHeaderedHierarchicalUIData()
        {
        }
    }
}
