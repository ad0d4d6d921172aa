namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// Logical memory view interface to access 'a scope's control vector' with its variables and some auxiliary information.
    /// Returned through <see cref="IMemoryMapContainer.Scope"/>[] indexer (alongside the selection criterion(s)).
    /// </summary>
    public interface ILogicalControlVectorMemoryView : ILogicalMemoryView
    {

        /// <summary>
        /// Gets the control vector interface to allow selection by control item.
        /// </summary>
        IControlVector ControlVector { get; }
    }
}
