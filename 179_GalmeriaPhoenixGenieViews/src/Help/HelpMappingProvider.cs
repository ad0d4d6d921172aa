/*
 * Supplies the help header mapping by loading an embedded resource from this class's own assembly
 * and passing the stream to HelpMappingReader, which builds a read-only map from string keys to
 * integers.
 */
using System;
using System.Collections.Generic;

using Galmeria.Phoenix.CommonUI.Support.Help;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Help;

[Export(typeof(IHelpMappingProvider))]
internal class HelpMappingProvider : IHelpMappingProvider
{
    internal static string HeaderResourceName => "Galmeria.Phoenix.GenieViews.Help.HelpMapping_Model1.h";

    public IReadOnlyDictionary<string, int> GetHelpHeaderMapping()
    {
        var stream = GetType().Assembly.GetManifestResourceStream(HeaderResourceName);
        // A missing resource raises an exception instead of yielding an empty map.
        if (stream == null)
        {
            throw new InvalidOperationException("Missing help mapping resource in GenieSharedViews assembly: " + HeaderResourceName);
        }

        return HelpMappingReader.FromStream(stream);
    }
}
