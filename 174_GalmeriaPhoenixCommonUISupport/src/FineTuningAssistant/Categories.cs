/*
 * Builds the list of fine-tuning categories for a fitting session and tracks which one is
 * selected. Initialize or ReInitialize fetches the category tree from the manager, caches each
 * Category by id and rebuilds the UI commands when new ids appear. A click goes from the command
 * to ExecuteSelectCategoryItem, which checks the chosen command, clears topic and complaint
 * selection and graph highlights, then re-seeds TopicsAndComplaints and logs the selection.
 * Initialize must run before any click so that the session id and sides are set.
 */
using Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using Galmeria.Phoenix.CommonUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.CommonUI.Support.FineTuningAssistant;

public class Categories
{
    private readonly Lazy<IFineTuningAssistantManager> fineTuningAssistantManager;
    private readonly Lazy<IFineTuningAssistantUsageLogging> usageLogger;

    /// <summary>
    /// Maps each id to the most recently fetched Category, so a command that was built earlier
    /// still resolves to current data when clicked.
    /// </summary>
    private readonly Dictionary<string, Category> categoryIdsCache = new();

    private readonly HierarchicalUIData categoriesData;

    private string activeFittingSessionId;
    private StrictSide[] availableSides;

    public Categories(
        Action<StrictSide> clearHighlightedGraphs,
        FineTuningAssistantSolutionFactory.Factory fineTuningAssistantSolutionFactory,
        Lazy<IFineTuningAssistantManager> fineTuningAssistantManager,
        Lazy<IFineTuningAssistantUsageLogging> usageLogger)
    {
        this.fineTuningAssistantManager = fineTuningAssistantManager;
        this.usageLogger = usageLogger;
        categoriesData = new HierarchicalUIData();
        // TopicsAndComplaints receives the constructor argument itself, so assigning this property
        // later does not change what TopicsAndComplaints calls.
        ClearHighlightedGraphs = clearHighlightedGraphs;
        TopicsAndComplaints = new TopicsAndComplaints(clearHighlightedGraphs, fineTuningAssistantSolutionFactory, usageLogger);
    }

    public UICollection<UIDataItem> Items { get => categoriesData.Items; }
    public Category SelectedItem { get; set; }
    public TopicsAndComplaints TopicsAndComplaints { get; set; }
    public Action<StrictSide> ClearHighlightedGraphs { get; set; }

    public void Initialize(string sessionId, StrictSide[] sidesWithInstruments)
    {
        try
        {
            // Logging is switched off while the tree loads, and the finally block turns it back on
            // even if loading throws.
            usageLogger.Value.SuppressUsageLogging = true;
            activeFittingSessionId = sessionId;
            availableSides = sidesWithInstruments;

            var fineTuningTree = GetFineTuningTree();
            FillCategoryItems(fineTuningTree);
        }
        finally
        {
            usageLogger.Value.SuppressUsageLogging = false;
        }
    }

    /// <summary>
    /// Keeps the session id from Initialize and only replaces the sides. The previously selected
    /// category, matched by id, is swapped for its freshly fetched object. SingleOrDefault throws
    /// if two categories share that id.
    /// </summary>
    public void ReInitialize(StrictSide[] sidesWithInstruments)
    {
        try
        {
            usageLogger.Value.SuppressUsageLogging = true;
            availableSides = sidesWithInstruments;

            Category[] fineTuningTree = GetFineTuningTree();
            FillCategoryItems(fineTuningTree);

            var matchingCategory = fineTuningTree.SingleOrDefault(x => x.Id == SelectedItem?.Id);
            if (matchingCategory != null)
            {
                categoriesData.SelectedItem = categoriesData.Items.Single(x => x.Id == matchingCategory.Id);
                SelectCategory(matchingCategory);

                TopicsAndComplaints.ReInitialize(activeFittingSessionId, availableSides, SelectedItem, matchingCategory.Topics);
            }
        }
        finally
        {
            usageLogger.Value.SuppressUsageLogging = false;
        }
    }

    private Category[] GetFineTuningTree()
    {
        return fineTuningAssistantManager.Value.GetFineTuningTree(activeFittingSessionId);
    }

    private void FillCategoryItems(Category[] categoryItems)
    {
        // A null tree only empties the cache, and the UI items keep whatever they showed before.
        if (categoryItems == null)
        {
            categoryIdsCache.Clear();
            return;
        }

        // The cache is refreshed before the early return below, so unchanged UI items still
        // resolve to the new Category objects.
        RefreshCatoryIdsCache(categoryItems);

        var currentItemsIds = categoriesData.Items.Select(category => category.Id);
        // The check only runs one way: it returns when every incoming id is already shown, and it
        // ignores extra ids that are shown but no longer fetched.
        bool allItemsAlreadyAdded = categoryItems.All(category => currentItemsIds.Contains(category.Id));
        if (allItemsAlreadyAdded)
        {
            return;
        }

        List<UIDataItem> addedItems = new List<UIDataItem>();

        List<UICommand> itemsToAdd = new();

        foreach (var categoryItem in categoryItems)
        {
            // The lambda captures the id rather than the Category, so it reads the object through
            // the cache at click time. For an id "Loudness" the label key is
            // "String.FineTuningAssistant.Category.Loudness.Label".
            var command = new UICommand(() =>
            {
                ExecuteSelectCategoryItem(categoryItem.Id);
            }, () => { return true; }, () => { return true; })
            {
                Id = categoryItem.Id,
                LabelKey = $"String.FineTuningAssistant.Category.{categoryItem.Id}.Label"
            };

            itemsToAdd.Add(command);
        }

        addedItems.AddRange(itemsToAdd);
        categoriesData.Items.Reset(addedItems);
        categoriesData.Refresh();
    }

    private void RefreshCatoryIdsCache(Category[] categories)
    {
        foreach (var c in categories)
        {
            if (categoryIdsCache.ContainsKey(c.Id))
            {
                categoryIdsCache[c.Id] = c;
            }
            else
            {
                categoryIdsCache.Add(c.Id, c);
            }
        }
    }

    private void ExecuteSelectCategoryItem(string categoryId)
    {
        // Clicking the category that is already selected does nothing: selections are not cleared
        // and nothing is logged.
        var alreadySelected = SelectedItem is not null && categoryId == SelectedItem.Id;
        if (alreadySelected)
        {
            return;
        }

        // Throws KeyNotFoundException if the id is not in the cache, for example after a null tree
        // has cleared it.
        var category = categoryIdsCache[categoryId];
        SelectCategory(category);
        ClearSubElements();

        foreach (var side in availableSides)
        {
            ClearHighlightedGraphs(side);
        }

        TopicsAndComplaints.ReInitialize(activeFittingSessionId, availableSides, SelectedItem, SelectedItem?.Topics);

        // Log the change of selected category
        usageLogger.Value.LogFineTuningAssistantItemSelectionEvent(UsageLoggingUtility.CreatePath(SelectedItem, null, null));
    }

    private void ClearSubElements()
    {
        TopicsAndComplaints.ClearSelection();
    }

    private void SelectCategory(Category category)
    {
        SelectedItem = category;
        UpdateCategoryCheckState();
    }

    private void UpdateCategoryCheckState()
    {
        // SelectedItem must not be null here. If no item matches, the UI selection becomes null
        // and every command is unchecked. The cast holds because FillCategoryItems only adds
        // UICommand items.
        var selectedCategoryUiDataItem = categoriesData.Items.FirstOrDefault(x => string.Equals(x.Id, SelectedItem.Id));
        categoriesData.SelectedItem = selectedCategoryUiDataItem;
        categoriesData.Items.ForEach(x => ((UICommand)x).IsChecked = x.Id == selectedCategoryUiDataItem?.Id);
    }
}
