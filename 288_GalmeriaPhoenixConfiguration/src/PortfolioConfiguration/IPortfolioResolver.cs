/*
 * Answers two portfolio questions: whether a style allows selecting a feature, and whether a style
 * is disabled.
 */
using Galmeria.Phoenix.Configuration.PortfolioConfiguration;

namespace Galmeria.Phoenix.Configuration.PortfolioConfiguration
{
    internal interface IPortfolioResolver
    {
        bool IsFeatureSelectable(string style, string feature);
        bool IsStyleDisabled(string style);
    }
}
