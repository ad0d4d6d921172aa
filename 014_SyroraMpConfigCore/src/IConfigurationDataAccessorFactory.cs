namespace Syrora.MpConfig.Core;

/// <summary>
/// Interface to create version of data accessors.
/// </summary>
public interface IConfigurationDataAccessorFactory
{
    /// <summary>
    /// Creates an instance of a data accessor.
    /// </summary>
    /// <typeparam name="T">The interface type of data accessor.</typeparam>
    T CreateDataAccessor<T>() where T : class, IConfigurationDataAccessor;
}
