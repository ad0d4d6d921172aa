/*
 * Builds a variable's dotted path relative to its nearest ancestor of type TRoot by walking up
 * parent links. Both the definition and the path are resolved lazily, on first access.
 */
namespace Syrora.MpHal.MetaxRuntimeModel;

using System;

internal class PathResolver<TRoot>
    where TRoot : Node
{
    private readonly System.Lazy<IVariableDefinition> variableDefinition;

    internal PathResolver(System.Lazy<IVariableDefinition> variableDefinition)
    {
        this.variableDefinition = variableDefinition;
    }

    internal System.Lazy<string> GetRelativePath()
    {
        // Each call returns a new Lazy, so the walk runs once for each returned instance, when its
        // Value is first read.
        return new System.Lazy<string>(this.GetControlPathInternal);
    }

    private string GetControlPathInternal()
    {
        var variableName = this.variableDefinition.Value.Name;
        var parent = this.variableDefinition.Value.Parent;

        while (parent != null)
        {
            if (parent is TRoot)
            {
                return variableName;
            }

            // Example: x under a, under b, whose parent is a TRoot. This yields "a.x", then
            // "b.a.x", then returns; the TRoot's own name is left out.
            variableName = $"{parent.Name}.{variableName}";
            parent = parent.Parent;
        }

        throw new InvalidOperationException("Parent node was not found");
    }
}
