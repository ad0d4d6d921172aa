/*
 * Exposes an event that carries an IEnumerable<T> when items are cleared.
 */
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IItemsClearAware<T>
    {
        event EventHandler<IEnumerable<T>> ItemsCleared;
    }
}
