namespace Syrora.MpHal.HearingInstrumentCore.Composition
{
    using System;

    /// <summary>
    /// Generic interface for named classes
    /// </summary>
    /// <typeparam name="T">Any type</typeparam>
    public interface INamedClass<T>
    {
        /// <summary>
        /// Gets the name of the class instance
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the instance of the class with name <seealso cref="Name"/>
        /// </summary>
        Lazy<T> Instance { get; }
    }
}
