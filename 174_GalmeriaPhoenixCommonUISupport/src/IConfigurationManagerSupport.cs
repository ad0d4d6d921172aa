using System;
using System.Linq;
using System.Xml.Linq;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Both overloads look in the application data folder first and fall back to the component
    /// folder next to the executing assembly. componentName defaults to "CommonUI".
    /// </summary>
    public interface IConfigurationManagerSupport
    {
        /// <summary>
        /// Loads the configuration document from the application data folder then falls back to the execution assembly:
        /// <para>Example: C:\ProgramData\GALMERIA\Phoenix\{appName}\{configurationDocumentName} (e.g. C:\ProgramData\GALMERIA\Phoenix\Mustang\ConfigurationManager.xml)</para>
        /// <para>Fallback: {assemblyLocation}\{componentName}/{configurationDocumentName}</para>
        /// <para>Example: $(OutputPath)\CommonUI\ConfigurationManager.xml</para>
        /// </summary>
        /// <typeparam name="T">The configuration document (.xml) element type.</typeparam>
        /// <param name="configurationDocumentName">The configuration document(.xml) name.</param>
        /// <param name="componentName">The .exe or .dll name in the executing assembly location</param>
        /// <returns>A <see cref="T"/> object.</returns>
        T LoadConfigurationDocument<T>(string configurationDocumentName, string componentName = "CommonUI");

        /// <summary>
        /// Loads the configuration document from the application data folder then falls back to the execution assembly:
        /// <para>Example: C:\ProgramData\GALMERIA\Phoenix\{appName}\{configurationDocumentName} (e.g. C:\ProgramData\GALMERIA\Phoenix\Mustang\ConfigurationManager.xml)</para>
        /// <para>Fallback: {assemblyLocation}\{componentName}/{configurationDocumentName}</para>
        /// <para>Example: $(OutputPath)\CommonUI\ConfigurationManager.xml</para>
        /// </summary>
        /// <typeparam name="T">The configuration document (.xml) element type.</typeparam>
        /// <param name="validateDelegate">The delegate to validate if the .xml in the application data folder has changed.</param>
        /// <param name="configurationDocumentName">The configuration document(.xml) name.</param>
        /// <param name="componentName">The .exe or .dll name in the executing assembly location</param>
        /// <returns>A <see cref="T"/> object.</returns>
        T LoadConfigurationDocument<T>(Func<XElement, string, bool> validateDelegate, string configurationDocumentName, string componentName = "CommonUI");
    }
}
