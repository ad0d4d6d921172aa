/*
 * Non-generic collection contract that exposes only an item count.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IReadOnlyCollection
    {
        int Count { get; }
    }
}
