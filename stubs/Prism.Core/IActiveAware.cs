// Stand-in for Prism (Prism.IActiveAware, in Prism.Core): only the members the project calls.
using System;

namespace Prism
{
    /// <summary>
    /// An object that knows whether it is active and tells when that changes.
    /// </summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}
