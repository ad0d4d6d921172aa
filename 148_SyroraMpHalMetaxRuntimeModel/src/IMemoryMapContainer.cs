namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System.Collections.Generic;
    using System.Xml.Linq;

    /// <summary>
    /// Base of memory map container interface. Exposes the regions and control vectors, allows for selecting variables
    /// by path and for applying ram and settings modifications.
    /// </summary>
    public interface IMemoryMapContainer : ILogicalMemoryView
    {
        /// <summary>
        /// Gets the container of scope access interface. Provides index capabilities to access scope's control vector interface
        /// using the scope key, scope key and control vector key or scope enum and control vector record name as
        /// key to control vector selection criterion.
        /// </summary>
        IScopeSelector Scope { get; }

        /// <summary>
        /// Gets ram view interface.
        /// </summary>
        /// <param name="slot">Memory slot index.</param>
        /// <param name="bootScope">Boot scope name (optional).</param>
        /// <returns>Ram memory access interface.</returns>
        IRamMemoryView RamView(int slot, string bootScope = null);

        /// <summary>
        /// Gets access to all variables of a region instance.
        /// </summary>
        /// <param name="item">An item that is part of a region instance</param>
        IEnumerable<IVariable> SelectRegionInstanceVariables(IGenericValueElement item);

        /// <summary>
        /// Gets access to all variables of a control vector instance, including all filler,
        /// auxiliary and pointed-to variables.
        /// </summary>
        /// <param name="item">An item that is part of a control vector instance</param>
        IEnumerable<IVariable> SelectControlVectorInstanceVariables(IGenericValueElement item);

        /// <summary>
        /// Gets ram access interface.
        /// </summary>
        /// <returns>Logical ram container interface. Provides access to scope and region variables.</returns>
        ILogicalRam Ram(int slot);

        /// <summary>
        /// Copies (ram or settings) of all variables from this memory map to the one specified.
        /// </summary>
        /// <param name="destination">The destination memory map.</param>
        /// <param name="copyAll">If true, copy all elements, if false, check if entries have active selection.</param>
        void CopyTo(IMemoryMapContainer destination, bool copyAll = false);

        /// <summary>
        /// Copies (ram or settings) of all variables from the specified memory map to this one.
        /// </summary>
        /// <param name="source">The source memory map.</param>
        /// <param name="copyAll">If true, copy all elements, if false, check if entries have active selection.</param>
        void CopyFrom(IMemoryMapContainer source, bool copyAll = false);

        /// <summary>
        /// Imports settings from the specified xml structure.
        /// </summary>
        /// <param name="document">The xml structure containing the settings values.</param>
        /// <param name="strictMode"><c>True</c> if all targeted variables need to exist. <c>False</c> if not all variables need to exist.</param>
        /// <param name="importPath">Path within the targeted memory map to import the imported settings from.</param>
        void ImportSettings(XDocument document, bool strictMode = false, string importPath = null);

        /// <summary>
        /// Exports the settings to an xml structure. Default is to export configuration objects (including an 'oid' attribute) for all variables.
        /// </summary>
        /// <param name="trimEmptyNodes">Remove empty nodes from the hierarchical structure.</param>
        /// <param name="path">Limit the variables exported to the ones that contain the specified path.</param>
        /// <param name="valueFormat">Specifies how to represent values of numeric and enumeration variables within the xml structure.</param>
        /// <returns>The xml structure with the exported settings.</returns>
        XDocument ExportSettings(bool trimEmptyNodes = false, string path = null, ExportValueFormat valueFormat = ExportValueFormat.Simple);

        /// <summary>
        /// Exports the settings to JSON structure. 
        /// </summary>
        /// <param name="path">Limit the variables exported to the ones that contain the specified path.</param>
        /// <param name="valueFormat">Specifies how to represent values of numeric and enumeration variables.</param>
        /// <param name="indented">Determines whether the JSON output should be indented (default is false).</param>
        /// <param name="trimEmptyNodes">Remove empty nodes from the hierarchical structure (default is false).</param>
        /// <param name="rootNodeName">Specifies the root node name in the JSON string (default is "MetaxRuntimeModelExport").</param>
        /// <returns>The JSON structure with the exported settings.</returns>
        string ExportJsonSettings(ExportValueFormat valueFormat, bool indented = false, bool trimEmptyNodes = false,  string path = null,
                                  string rootNodeName = "MetaxRuntimeModelExport");
    }
}
