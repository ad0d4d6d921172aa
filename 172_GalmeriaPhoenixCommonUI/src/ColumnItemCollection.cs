/*
 * A plain collection of this namespace's ColumnItem, adding no members of its own.
 */
using System.Collections.ObjectModel;

namespace Galmeria.Phoenix.CommonUI
{
    public class ColumnItemCollection : Collection<ColumnItem>
    {
    }
}
