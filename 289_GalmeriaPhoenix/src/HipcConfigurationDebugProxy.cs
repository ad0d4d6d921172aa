/*
 * Gives the debugger a flattened view of a HipcConfiguration. Every view is computed from the
 * wrapped instance each time it is read, so it always shows the current Properties.
 */
namespace Galmeria.Phoenix
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Provides a 'smart' debug view for <see cref="HipcConfiguration"/> that leave out the overhead of wrapper types, while kind of structure
    /// https://docs.microsoft.com/en-us/dotnet/framework/debug-trace-profile/demonstration-structure-debuggerdisplayattribute-and-debugger-visualizers#example-2
    /// https://docs.microsoft.com/en-us/visualstudio/debugger/create-custom-views-of-native-objects
    /// </summary>
    internal class HipcConfigurationDebugProxy
    {
        /// <summary>
        /// The only state this class holds, set once in the constructor.
        /// </summary>
        private readonly HipcConfiguration hipcConfiguration;

        public PropertyBase[] Properties => this.hipcConfiguration.Properties;

        public string NOTE => "The '_ASxxx' properties provide curated debug only information for the properties contained in this HipcConfiguration";

        public string[] _AsArray => this.DebugValues.ToArray();

        /// <summary>
        /// OrderBy uses the default string comparer, so the sort follows the current culture rather
        /// than ordinal order.
        /// </summary>
        public string[] _AsArray_Ordered => this.DebugValues.OrderBy(x => x).ToArray();

        /// <summary>
        /// The lines are joined with "\n" rather than Environment.NewLine.
        /// </summary>
        public string _AsString => string.Join("\n", this.DebugValues);

        public string _AsString_Ordered => string.Join("\n", this.DebugValues.OrderBy(x => x));

        /// <summary>
        /// A StringProperty shows only its raw Value without its name, while every other property
        /// shows its ToString text. The result is null when Properties is null.
        /// </summary>
        private IEnumerable<string> DebugValues => this.hipcConfiguration.Properties?.Select(p => p is StringProperty stringProperty ? stringProperty.Value : p.ToString());

        public HipcConfigurationDebugProxy(HipcConfiguration hipcConfiguration)
        {
            this.hipcConfiguration = hipcConfiguration;
        }
    }
}
