/*
 * Declares link kinds, a build-or-runtime region choice, and a collection that stores links per
 * node and resolves them from a root node.
 */
using System;

namespace Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers
{
    internal enum NodeLinkType
    {
        Prototype,
        Locator,
        VariableInfo,
        Converter
    }

    internal enum RegionSelection
    {
        Build,
        Runtime
    }


    internal interface INodeLinksCollection
    {
        void Add(Node node, NodeLinks links);

        void ResolveLinks(Node rootNode);
    }
}
