/*
 * Extends the OxyPlot column item so each column can also carry a string Id, a data object and a
 * command, all set through the second constructor; the parameterless constructor leaves them
 * unset.
 */
using System.Windows.Input;

namespace Galmeria.Phoenix.CommonUI
{
    public class ColumnItem: OxyPlot.Series.ColumnItem
    {
        public ExtendedHierarchicalUIData Data { get; }
        public ICommand Command { get; set; }
        public string Id { get; }

        public ColumnItem()
        {
        }

        public ColumnItem(double value, int categoryIndex = -1, string id = null, ExtendedHierarchicalUIData data = null, ICommand command = null) : base(value, categoryIndex)
        {
            Id = id;
            Data = data;
            Command = command;
        }
    }
}
