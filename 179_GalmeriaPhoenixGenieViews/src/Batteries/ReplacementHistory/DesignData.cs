/*
 * Holds fixed sample data for the replacement-history grid. It has three labeled column headers,
 * three row headers numbered 0 to 2, and an empty item list, under the same property names that
 * ReplacementHistoryViewModel exposes. Unlike the view model, each header Value here is a
 * UIDataItem with a literal Label, not a string.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Batteries.ReplacementHistory
{
    public class DesignData : Galmeria.Phoenix.CommonUI.PhoenixViewBase
    {
        public IList<HeaderViewModel> ColumnHeaders { get; }

        public IList<HeaderViewModel> RowHeaders { get; }

        public IList<CellViewModel> Items { get; }

        public DesignData()
        {
            ColumnHeaders = new List<HeaderViewModel>
            {
                new HeaderViewModel
                {
                    Value = new UIDataItem
                    {
                        Label = "Date"
                    }
                },
                new HeaderViewModel
                {
                    Value = new UIDataItem
                    {
                        Label = "HI S/N"
                    }
                },
                new HeaderViewModel
                {
                    Value = new UIDataItem
                    {
                        Label = "Battery S/N"
                    }
                }
            };

            // The row headers only label rows 0, 1 and 2; no cells exist for them.
            RowHeaders = new List<HeaderViewModel>
            {
                new HeaderViewModel
                {
                    Value = new UIDataItem
                    {
                        Label = "0"
                    }
                },
                new HeaderViewModel
                {
                    Value = new UIDataItem
                    {
                        Label = "1"
                    }
                },
                new HeaderViewModel
                {
                    Value = new UIDataItem
                    {
                        Label = "2"
                    }
                }
            };

            // Left empty, so only the headers carry sample content.
            Items = new List<CellViewModel>();
        }
    }
}
