/*
 * Reads each pool element into a plain named Node and fills it with four kinds of reusable
 * definitions: variable infos, annotation infos, converter infos and locator infos, each read by
 * its own child parser. These entries are the nodes that variables' varInfo, convInfo and locInfo
 * links name.
 */
using System.Xml.Linq;

namespace Syrora.MpHal.MetaxRuntimeModel.DefinitionParsers;

internal class PoolsDefinitionParser : DefinitionParser
{
    private readonly IDefinitionParser varInfoParser;
    private readonly IDefinitionParser annoInfoParser;
    private readonly IDefinitionParser convInfoParser;
    private readonly IDefinitionParser locInfoParser;

    /// <summary>
    /// The child parsers are created here rather than passed in, so a pool always uses these four
    /// implementations.
    /// </summary>
    internal PoolsDefinitionParser()
    {
        this.varInfoParser = new VarInfosDefinitionParser();
        this.annoInfoParser = new AnnoInfosDefinitionParser();
        this.convInfoParser = new ConvInfosDefinitionParser();
        this.locInfoParser = new LocatorsDefinitionParser();
    }

    protected override string ElementName => "pool";
    protected override string EnumerableElementName => "pools";

    protected override Node ParseSpecific(XElement poolElement, Node parent)
    {
        Node poolInfo = new Node()
        {
            Name = poolElement.ExtractStringFromAttribute("name", true)
        };

        return poolInfo;
    }

    protected override void ParseAndAddAllChildElements(XElement poolElement, Node pool)
    {
        this.varInfoParser.ParseAndAddChildElements(poolElement, pool);
        this.annoInfoParser.ParseAndAddChildElements(poolElement, pool);
        this.convInfoParser.ParseAndAddChildElements(poolElement, pool);
        this.locInfoParser.ParseAndAddChildElements(poolElement, pool);
    }
}
