namespace Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

/// <summary>
/// Parses the variable elements below a view or pack element.
/// </summary>
internal interface IVariablesDefinitionParser : IDefinitionParser
{
}
