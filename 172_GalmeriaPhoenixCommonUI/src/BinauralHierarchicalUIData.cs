/*
 * Hierarchical UI data that carries separate Right and Left items, each stored through the
 * inherited GetBackingValue and SetBackingValue pair.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public class BinauralHierarchicalUIData : HierarchicalUIData
    {
        public UIDataItem Right
        {
            get => GetBackingValue<UIDataItem>();
            set => SetBackingValue(value);
        }

        public UIDataItem Left
        {
            get => GetBackingValue<UIDataItem>();
            set => SetBackingValue(value);
        }
    }
}
