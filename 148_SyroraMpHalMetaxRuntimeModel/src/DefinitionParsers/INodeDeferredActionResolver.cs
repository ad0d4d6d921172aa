/*
 * Collects deferred actions through AddResolveAction and resolves them with ResolveActions.
 */
using System;
using Syrora.MpHal.MetaxRuntimeModel.Exceptions;

namespace Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers
{
    internal interface INodeDeferredActionResolver
    {
        void AddResolveAction(Action resolveAction);

        void ResolveActions();
    }
}
