/*
 * Classifies a variable definition node by walking up its ancestors until one of a known kind or
 * category decides the answer. The three Resolve methods reject nodes that are not
 * IVariableDefinition and start at the parent, so the node's own type never decides the result.
 * The last two helpers start at the node itself and skip ancestors whose category is Undefined.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel.Util;

internal static class NodeExtensions
{
    /// <summary>
    /// The nearest matching ancestor wins. An item definition nested below a program cycle
    /// definition therefore yields ControlElement, not the Content flags.
    /// </summary>
    internal static VariableTypes ResolveVariableType(this Node node)
    {
        if (node is not IVariableDefinition)
        {
            throw new ArgumentException("The node must be implement the IVariableInterface.");
        }

        Node current = node.Parent;
        do
        {
            switch (current)
            {
                case ControlVectorInstanceItemDefinition:
                case ControlVectorInstanceItemDefinitionWrapper:
                case ControlVectorItemDefinition:
                    return VariableTypes.ControlElement;
                case ControlVectorInstancePointerDefinition:
                case ControlVectorPointerDefinition:
                    return VariableTypes.ControlPointer;
                case ProgramCycleControlDefinition:
                    // Content-side kinds combine Content with a specific flag, so a mask test on
                    // Content selects them along with plain Content.
                    return VariableTypes.Content | VariableTypes.ProgramCycleControl;
                case ProgramCycleConfigDefinition:
                    return VariableTypes.Content | VariableTypes.ProgramCycleConfiguration;
                case CoreDumpDataInstance:
                    return VariableTypes.Content | VariableTypes.CoreDumpData;
                case CoreDumpMetaInstance:
                    return VariableTypes.Content | VariableTypes.CoreDumpMeta;
                case CoreDumpMetaDataInstance:
                    return VariableTypes.Content | VariableTypes.CoreDumpMetaData;
            }

            current = current.Parent;
        } while (current is not null);

        // Reached when no ancestor up to the root matches; the variable is then treated as plain
        // content.
        return VariableTypes.Content;
    }

    /// <summary>
    /// Instance-side ancestors map to NvRam and their definitions map to Ram; as before, the
    /// nearest match decides.
    /// </summary>
    internal static MemoryTypes ResolveMemoryType(this Node node)
    {
        if (node is not IVariableDefinition)
            throw new ArgumentException("The node must be implement the IVariableInterface.");

        Node current = node.Parent;

        do
        {
            switch (current)
            {
                case ControlVectorInstanceDefinition:
                    return MemoryTypes.NvRam;
                case ControlVectorDefinition:
                    return MemoryTypes.Ram;
                case RegionInstance:
                    return MemoryTypes.NvRam;
                case Region:
                    return MemoryTypes.Ram;
                case MiscellaneousInstance miscellaneousInstance:
                    // The Only variants are chosen exactly when the miscellaneous entry has no
                    // partner: an instance without a reference, or a definition with no instances.
                    return miscellaneousInstance.MiscellaneousReference is null ? MemoryTypes.NvRamOnly : MemoryTypes.NvRam;
                case Miscellaneous miscellaneous:
                    return miscellaneous.Instances.Any() ? MemoryTypes.Ram : MemoryTypes.RamOnly;
                case CoreDumpMetaInstance:
                case CoreDumpDataInstance:
                    return MemoryTypes.NvRamOnly;
            }

            current = current.Parent;
        } while (current is not null);

        // None means the root was passed without any ancestor carrying a memory kind.
        return MemoryTypes.None;
    }

    /// <summary>
    /// Switches on Category and loops until it reaches a decision, so an unlisted category stops
    /// the walk with an exception instead of being skipped.
    /// </summary>
    internal static ContentType ResolveContentType(this Node node)
    {
        if (node is not IVariableDefinition)
            throw new ArgumentException("The node must be implement the IVariableInterface.");

        Node current = node.Parent;

        while (true)
        {
            switch (current.Category)
            {
                case Category.BuildtimeRegionInstancePack:
                case Category.BuildtimeRegionView:
                case Category.BuildtimeVectorInstancePack:
                case Category.BuildtimeVectorView:
                case Category.BuildtimePointerView:
                case Category.BuildtimeAuxiliaryView:
                case Category.BuildtimeFillerView:
                case Category.BuildtimeConfigView:
                    return ContentType.BuildTime;
                case Category.RuntimeRegionInstancePack:
                case Category.RuntimeRegionView:
                case Category.RuntimeVectorInstancePack:
                case Category.RuntimeVectorView:
                case Category.RuntimeControlView:
                case Category.RuntimeConfigView:
                case Category.RuntimePointerView:
                case Category.RuntimeMemoryInstancePack:
                case Category.RuntimeActionInstancePack:
                case Category.RuntimeMemoryView:
                case Category.RuntimeActionView:
                case Category.DeviceInfoEntryPack:
                    return ContentType.Runtime;
                // The position of default among the cases has no effect; any category not listed
                // here throws.
                default:
                    throw new InvalidOperationException("The Category is not recognized.");
                case Category.Undefined:
                case Category.ScopeVectorInstancePack:
                case Category.ScopeVectorView:
                case Category.ProgramCycleConfig:
                case Category.ProgramCycleControl:
                case Category.DeviceIdTablePack:
                case Category.CoreDumpMetaInstancePack:
                case Category.CoreDumpDataInstancePack:
                case Category.CoreDumpMetaDataInstancePack:
                    // Structural categories give no answer, so the walk moves to the parent;
                    // running past the root yields Undefined rather than a throw.
                    current = current.Parent;
                    if (current is null)
                    {
                        return ContentType.Undefined;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Skips uncategorized nodes, then tests only the first categorized one, which may be the node
    /// itself. A chain with no categorized node returns false.
    /// </summary>
    internal static bool IsAncestorRuntimeControlVectorItem(this Node node)
    {
        while (node is not null && node.Category == Category.Undefined)
        {
            node = node.Parent;
        }

        var categories = new HashSet<Category> { Category.RuntimeVectorView, Category.RuntimeControlView, Category.RuntimeConfigView };
        return categories.Contains(node?.Category ?? Category.Undefined);
    }

    /// <summary>
    /// Only the first categorized node, which may be the node itself, is asked for a locator;
    /// higher ancestors are never tried.
    /// </summary>
    internal static ILocatorProvider FindSopiLocatorInAncestors(this Node node)
    {
        while (node.Category == Category.Undefined)
        {
            node = node.Parent;
        }

        if (node is ISopiLocatorProvider sopiLocatorProvider)
        {
            return new LocatorProvider(sopiLocatorProvider.GetLocator());
        }

        throw new ArgumentException("Neither given node nor its parents provide SOPI Locator.");
    }
}
