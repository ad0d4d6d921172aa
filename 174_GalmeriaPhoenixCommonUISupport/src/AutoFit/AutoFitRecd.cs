/*
 * Builds a one-row grid of the last REM measurement for display: one column per frequency and one
 * cell per column, with the cell value read from the spectrum at that column's frequency.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public class AutoFitRecd : PhoenixLanguageAwareBase
    {
        public IList<HeaderViewModel> RowHeaders { get; }
        public IList<HeaderViewModel> ColumnHeaders { get; }
        public IList<CellViewModel> Items { get; }

        public AutoFitRecd(double[] frequencies, Spectrum lastRecd)
        {
            ColumnHeaders = new List<HeaderViewModel>();
            RowHeaders = new List<HeaderViewModel> { new HeaderViewModel { Value = "Rem" } };
            // Headers show the frequency truncated to an int, so 1000.0 shows as 1000 and 1500.7
            // shows as 1500; an empty array gives no columns and no cells.
            frequencies.ForEach(frequency => ColumnHeaders.Add(new HeaderViewModel { Value = (int)frequency }));

            Items = new List<CellViewModel>();
            // With the single "Rem" row, RowId is always 0 and the cell count equals the number of
            // frequencies.
            foreach (HeaderViewModel row in RowHeaders)
            {
                foreach (HeaderViewModel column in ColumnHeaders)
                {
                    int columnIndex = ColumnHeaders.IndexOf(column);
                    CellViewModel cell = new CellViewModel
                    {
                        RowId = RowHeaders.IndexOf(row),
                        ColumnId = columnIndex,
                        IsEnabled = false,
                        Value = lastRecd == null || !lastRecd.Frequencies.Any()
                            ? "---"
                            : (int)lastRecd.GetValue(frequencies.ElementAt(columnIndex))
                    };
                    Items.Add(cell);
                }
            }
        }
    }
}
