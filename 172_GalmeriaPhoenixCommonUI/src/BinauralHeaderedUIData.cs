/*
 * Closes BinauralItem over HeaderedUIDataItem and adds no members of its own.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public class BinauralHeaderedUIData : BinauralItem<HeaderedUIDataItem>
    {
        public BinauralHeaderedUIData()
        {
        }
    }
}
