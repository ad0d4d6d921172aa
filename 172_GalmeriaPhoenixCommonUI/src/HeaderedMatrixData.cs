namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// The data of one headered matrix: its row headers, column headers and cells.
    /// </summary>
    public class HeaderedMatrixData : PhoenixLanguageAwareBase
    {
        public HeaderedMatrixData()
        {
            RowHeaders = new UICollection<HeaderViewModel>();
            ColumnHeaders = new UICollection<HeaderViewModel>();
            Items = new UICollection<CellViewModel>();
        }

        public UICollection<HeaderViewModel> RowHeaders
        {
            get => GetBackingValue<UICollection<HeaderViewModel>>();
            set => SetBackingValue(value);
        }

        public UICollection<HeaderViewModel> ColumnHeaders
        {
            get => GetBackingValue<UICollection<HeaderViewModel>>();
            set => SetBackingValue(value);
        }

        public UICollection<CellViewModel> Items
        {
            get => GetBackingValue<UICollection<CellViewModel>>();
            set => SetBackingValue(value);
        }

        /// <summary>The matrix is shown without its row headers (179's AccessoriesTooltipProvider sets it for its one hidden row).</summary>
        public bool HideRowHeaders
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }
    }
}
