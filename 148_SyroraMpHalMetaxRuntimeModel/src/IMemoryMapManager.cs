namespace Syrora.MpHal.MetaxRuntimeModel
{
    /// <summary>
    /// Provides memory map container interface objects.
    /// </summary>
    public interface IMemoryMapManager
    {
        /// <summary>
        /// Creating the <see cref="IMemoryMapContainer"/>
        /// </summary>
        /// <returns>Returns the <see cref="IMemoryMapContainer"/></returns>
        IMemoryMapContainer CreateMemoryMapContainer();
    }
}
