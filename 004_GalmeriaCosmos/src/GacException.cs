using System;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Raised when a device plugin is loaded from the Global Assembly Cache, which is refused.
    /// </summary>
    public class GacException : Exception
    {
        public GacException(string message)
            : base(message)
        {
        }
    }
}
