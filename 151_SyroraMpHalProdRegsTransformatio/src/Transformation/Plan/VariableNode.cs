/*
 * Immutable pair of a link name and its value string.
 */
namespace Syrora.MpHal.ProdRegsTransformationEngine.Transformation.Plan;
internal class VariableNode
{
    public VariableNode(string link, string linkValue)
    {
        Link = link;
        LinkValue = linkValue;
    }

    public string Link { get; }
    public string LinkValue { get; }
}
