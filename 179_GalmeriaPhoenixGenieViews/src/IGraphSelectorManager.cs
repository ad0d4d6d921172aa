/*
 * Answers graph selector queries by configuration id. It returns the option groups possible for a
 * program slot, the selected options as a map from string keys to string arrays, and the selected
 * GraphConfiguration. It also returns the curve types supported for each graph type.
 */
namespace Galmeria.Phoenix.GenieViews
{
    using CommonUI.Support;
    using System.Collections.Generic;
    using BusinessLogic;
    using Phoenix.GenieViews.Preferences;

    public interface IGraphSelectorManager
    {
        GraphSelectorOptionGroup[] GetPossibleOptions(string configurationId, ProgramSlot programSlot);

        IDictionary<string, string[]> GetSelectedOptions(string configurationId);

        GraphConfiguration GetSelectedConfiguration(string configurationId);

        IEnumerable<CurveType> GetSupportedCurveTypes(GraphType graphType);
    }
}
