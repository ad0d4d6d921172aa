namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Interface used for the IDataDictionary objects (UIData, FittingData...). 
    /// Used internally only, so that it can be implemented e.g. in UIData object.
    /// </summary>
    [SessionDataContract]
    public interface IGenericDataObject
    {
        /// <summary>
        /// Creates a copy of the current object and returns it
        /// </summary>
        IGenericDataObject Copy();
    }
}
