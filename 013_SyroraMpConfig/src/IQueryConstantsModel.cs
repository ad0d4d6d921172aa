namespace Syrora.MpConfig
{
    /// <summary>
    /// Provides an interface to read values and selection frames from the constants model
    /// </summary>
    /// <overloads>
    /// <summary>
    /// Attempts to retrieve the constant/selection frame for the specified <see cref="HearingDeviceConfiguration"/>
    /// </summary>
    /// <returns>
    /// Returns <c>true</c> and outputs a constant/selection frame value if the given instrument determines a matching configuration, otherwise returns <c>false</c> and outputs <c>default(T)</c>
    /// </returns>
    /// </overloads>
    /// <filterpriority>1</filterpriority>
    public interface IQueryConstantsModel
    {
        /// <summary>
        /// Retrieves a constant from the constants model and parses it as T using the provided <see cref="HearingDeviceConfiguration"/>
        /// </summary>
        /// <typeparam name="T">The return type of the requested constant</typeparam>
        /// <param name="key">Runtime constant identifier</param>
        /// <param name="instrument">The <see cref="HearingDeviceConfiguration"/> to use in the lookup</param>
        /// <returns>The constant value in the given target type, TR</returns>
        T GetConstant<T>(string key, HearingDeviceConfiguration instrument);

        /// <summary>
        /// Retrieves a constant from the constants model and parses it as T using the provided <see cref="HearingDeviceConfiguration"/> and <see cref="SelectionGate"/> array
        /// </summary>
        /// <typeparam name="T">The return type of the requested constant</typeparam>
        /// <param name="key">Runtime constant identifier</param>
        /// <param name="instrument">The <see cref="HearingDeviceConfiguration"/> to use in the lookup</param>
        /// <param name="selectionGates">A array of <see cref="SelectionGate"/> to match</param>
        /// <returns>The constant value in the given target type, TR</returns>
        T GetConstant<T>(string key, HearingDeviceConfiguration instrument, SelectionGate[] selectionGates);

        /// <summary>
        /// Retrieves a constant from the constants model and parses it as T using the provided <see cref="HearingDeviceConfiguration"/>, target effect and effect state
        /// </summary>
        /// <typeparam name="T">The return type of the requested constant</typeparam>
        /// <param name="key">Runtime constant identifier</param>
        /// <param name="instrument">The <see cref="HearingDeviceConfiguration"/> to use in the lookup</param>
        /// <param name="effectName">The inner most effect name and effect state to use in the lookup</param>
        /// <param name="effectState">The inner most effect state to use in the lookup</param>
        /// <returns>The constant value in the given target type, TR</returns>
        T GetConstant<T>(string key, HearingDeviceConfiguration instrument, string effectName, string effectState);

        /// <summary>
        /// Attempts to retrieve a constant from the constants model and parse it as T using the provided <see cref="HearingDeviceConfiguration"/>
        /// </summary>
        /// <typeparam name="T">The return type of the requested constant</typeparam>
        /// <param name="key">Runtime constant identifier</param>
        /// <param name="instrument">The <see cref="HearingDeviceConfiguration"/> to use in the lookup</param>
        /// <param name="constant">A reference to where the constant should be stored if found, otherwise <c>default(T)</c></param>
        /// <returns>true if <paramref name="constant"/> was successfully parsed to T, otherwise false.</returns>
        bool TryGetConstant<T>(string key, HearingDeviceConfiguration instrument, out T constant);

        /// <summary>
        /// Attempts to retrieve a constant from the constants model and parse it as T using the provided <see cref="HearingDeviceConfiguration"/> and <see cref="SelectionGate"/> array
        /// </summary>
        /// <typeparam name="T">The return type of the requested constant</typeparam>
        /// <param name="key">Runtime constant identifier</param>
        /// <param name="instrument">The <see cref="HearingDeviceConfiguration"/> to use in the lookup</param>
        /// <param name="selectionGates">A array of <see cref="SelectionGate"/> to match</param>
        /// <param name="constant">A reference to where the constant should be stored if found, otherwise <c>default(T)</c></param>
        /// <returns>true if <paramref name="constant"/> was successfully parsed to T, otherwise false.</returns>
        bool TryGetConstant<T>(string key, HearingDeviceConfiguration instrument, SelectionGate[] selectionGates, out T constant);

        /// <summary>
        /// Attempts to retrieve a constant from the constants model and parse it as T using the provided <see cref="HearingDeviceConfiguration"/>, target effect and effect state
        /// </summary>
        /// <typeparam name="T">The return type of the requested constant</typeparam>
        /// <param name="key">Runtime constant identifier</param>
        /// <param name="instrument">The <see cref="HearingDeviceConfiguration"/> to use in the lookup</param>
        /// <param name="effectName">The inner most effect name and effect state to use in the lookup</param>
        /// <param name="effectState">The inner most effect state to use in the lookup</param>
        /// <param name="constant">A reference to where the constant should be stored if found, otherwise <c>default(T)</c></param>
        /// <returns>true if <paramref name="constant"/> was successfully parsed to T, otherwise false.</returns>
        bool TryGetConstant<T>(string key, HearingDeviceConfiguration instrument, string effectName, string effectState, out T constant);

        /// <summary>
        /// Retrieves a selection frame from the constants model and parses it as T using the provided <see cref="HearingDeviceConfiguration"/>
        /// </summary>
        /// <typeparam name="T">The return type of the requested selection frame</typeparam>
        /// <param name="key">Runtime constant identifier</param>
        /// <param name="instrument">The <see cref="HearingDeviceConfiguration"/> to use in the lookup</param>
        /// <returns>The selection frame value in the given type, T.</returns>
        T GetSelectionFrame<T>(string key, HearingDeviceConfiguration instrument);

        /// <summary>
        /// Attempts to retrieve a selection frame from the constants model and parse it as T using the provided <see cref="HearingDeviceConfiguration"/>
        /// </summary>
        /// <typeparam name="T">The return type of the requested selection frame</typeparam>
        /// <param name="key">Runtime constant identifier</param>
        /// <param name="instrument">The <see cref="HearingDeviceConfiguration"/> to use in the lookup</param>
        /// <param name="selectionFrame">A reference to where the selection frame should be stored if found, otherwise <c>default(T)</c></param>
        /// <returns>true if <paramref name="selectionFrame"/> was successfully parsed to T, otherwise false.</returns>
        bool TryGetSelectionFrame<T>(string key, HearingDeviceConfiguration instrument, out T selectionFrame);
    }
}
