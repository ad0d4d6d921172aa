/*
 * Shows topics and their complaints as UI groups of radio-button commands, tracks the selected
 * topic and complaint, and drives the Solutions object and usage logging from that selection.
 * ReInitialize takes in new data: it rebuilds the groups only when a topic id is new, refreshes
 * the complaint cache on every call, and tries to keep the earlier selection. Clicking a complaint
 * runs ExecuteSelectTopicAndComplaint. That method takes the complaint from the cache, updates
 * check and expand states, logs the path and reinitializes Solutions. Expanding a topic group logs
 * a path that has no complaint.
 */
using Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.FineTuningAssistant
{
    /// <summary>
    /// Implements the ui part for topics and complaints of the fine tuning assistant
    /// </summary>
    public class TopicsAndComplaints
    {
        /// <summary>
        /// Builds up a new FineTuningAssistant TopicsAndComplaints object.
        /// </summary>
        /// <param name="clearHighlightedGraphs">Action to clear highlighted graphs</param>
        /// <param name="fineTuningAssistantSolutionFactory">The fine tuning assistant solution factory.</param>
        /// <param name="usageLogger">Usage logger for usage logging</param>
        public TopicsAndComplaints(Action<StrictSide> clearHighlightedGraphs,
            FineTuningAssistantSolutionFactory.Factory fineTuningAssistantSolutionFactory, Lazy<IFineTuningAssistantUsageLogging> usageLogger)
        {
            this.usageLogger = usageLogger;
            topicsAndComplaintsData = new HierarchicalUIData();
            Solutions = new Solutions(clearHighlightedGraphs, fineTuningAssistantSolutionFactory);
        }

        /// <summary>
        /// Gets the solutions.
        /// </summary>        
        public Solutions Solutions { get; private set; }

        /// <summary>
        /// Gets the items.
        /// </summary>
        public UICollection<UIDataItem> Items => topicsAndComplaintsData.Items;

        /// <summary>
        /// Gets the selected topic.
        /// </summary>        
        public Topic? SelectedTopic { get; private set; }

        /// <summary>
        /// Gets the selected complaint item.
        /// </summary>        
        public Complaint? SelectedComplaint { get; private set; }

        /// <summary>
        /// Initialize.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="sides">The sides.</param>
        /// <param name="categorySelection">Category for which to create the topics.</param>
        /// <param name="topics">An array of <see cref="Topic"/>.</param>
        public void ReInitialize(string sessionId, StrictSide[] sides, Category categorySelection, Topic[] topics)
        {
            try
            {
                // Logging is switched off while the earlier selection is restored, so a data
                // refresh is not logged as a user selection. The finally block switches it back on
                // even if a step throws.
                usageLogger.Value.SuppressUsageLogging = true;
                activeFittingSessionId = sessionId;
                availableSides = sides;
                selectedCategory = categorySelection;

                FillGroupWithSubItems(topics);

                // When no topic is selected the comparison is against null, so only a topic whose
                // Id is also null could match.
                var selectedTopicUpdated = topics.FirstOrDefault(x => x.Id == SelectedTopic?.Id);
                if (selectedTopicUpdated != null)
                {
                    var selectedComplaintUpdated = selectedTopicUpdated.Complaints?.FirstOrDefault(x => x.Id == SelectedComplaint?.Id);
                    // The earlier complaint is kept only if it still exists under that topic and
                    // is still enabled.
                    if (selectedComplaintUpdated != null && selectedComplaintUpdated.IsEnabled)
                    {
                        // The fresh complaint object is passed in, so Solutions is rebuilt from
                        // the new data. The log call inside runs while logging is suppressed.
                        ExecuteSelectComplaintItem(selectedComplaintUpdated);
                    }
                    else
                    {
                        // The selection becomes an empty Complaint rather than null. The check
                        // states of the radio buttons are left as they are.
                        SelectedComplaint = new Complaint();
                        ClearSolutions();
                    }
                }
            }
            finally
            {
                usageLogger.Value.SuppressUsageLogging = false;
            }
        }

        /// <summary>
        /// Clears the selection.
        /// </summary>
        public void ClearSelection()
        {
            // A null complaint clears the solutions, unchecks every radio button with a non-null
            // Id and collapses every group.
            SelectComplaint(null);
        }

        private readonly Dictionary<string, Complaint> complaintIdsCache = new Dictionary<string, Complaint>();
        private readonly Lazy<IFineTuningAssistantUsageLogging> usageLogger;

        private readonly HierarchicalUIData topicsAndComplaintsData;
        private Category? selectedCategory;
        private StrictSide[]? availableSides;
        private string? activeFittingSessionId;

        /// <summary>
        /// Executes the <paramref name="complaintItem"/>.
        /// </summary>
        /// <param name="complaintItem">Chosen complaint for execution.</param>
        private void ExecuteSelectComplaintItem(Complaint? complaintItem)
        {
            SelectComplaint(complaintItem);
            // This reads SelectedComplaint, which SelectComplaint has just set, together with the
            // session, sides and category stored by ReInitialize.
            Solutions.ReInitialize(activeFittingSessionId, availableSides, selectedCategory, SelectedTopic, SelectedComplaint, SelectedComplaint?.Solutions);
            usageLogger.Value.LogFineTuningAssistantItemSelectionEvent(UsageLoggingUtility.CreatePath(selectedCategory, SelectedTopic, complaintItem));
        }

        /// <summary>
        /// Fills the <paramref name="groupItems"/> with its sub items.
        /// </summary>
        /// <param name="groupItems"><see cref="HierarchicalUIData"/> item that needs completing with sub-items.</param>
        private void FillGroupWithSubItems(Topic[] groupItems)
        {
            // A null topic array drops all cached complaints but leaves the displayed groups
            // unchanged.
            if (groupItems == null)
            {
                complaintIdsCache.Clear();
                return;
            }

            // This is a lazy query over the current items, so it is evaluated again for each topic
            // checked by All.
            var currentTopicIds = topicsAndComplaintsData.Items.Select(topic => topic.Id);
            // The groups are rebuilt only when some incoming topic id is missing from the current
            // items. For example, with current topics A and B, an incoming A and B only refreshes
            // the cache, while A and C rebuilds everything.
            var updateItems = !groupItems.All(topic => currentTopicIds.Contains(topic.Id));
            if (updateItems)
            {
                complaintIdsCache.Clear();
            }

            // This runs even when no rebuild happens, so existing commands see the latest
            // complaint objects through the cache.
            RefreshTopicIdCache(groupItems);
            if (!updateItems) { return; }

            var newItems = new List<UIDataItem>();
            var groups = new List<UIDataItem>();
            foreach (var groupItem in groupItems)
            {
                // The expand command reads the selectedCategory field when it runs, not when it is
                // created, so it logs the category that is current at that moment.
                var group = new GroupedHierarchicalUIData()
                {
                    Id = groupItem.Id,
                    IsExpandable = true,
                    IsExpanded = false,
                    LabelKey = $"String.FineTuningAssistant.Topic.{groupItem.Id}.Label",
                    GroupExpandedCommand = new UICommand(() => LogTopicExpanded(selectedCategory, groupItem)) { Id = groupItem.Id }
                };
                var subItems = new List<UICommand>();
                foreach (var subItem in groupItem.Complaints)
                {
                    // The enabled check resolves the id through the cache, so a later refresh that
                    // keeps the items still reflects the latest enabled state.
                    var command = new UICommand(
                        () => ExecuteSelectTopicAndComplaint(groupItem, subItem.Id),
                        () => complaintIdsCache.TryGetValue(subItem.Id, out var latest) ? latest.IsEnabled : subItem.IsEnabled,
                        () => true
                        )
                    {
                        Id = subItem.Id,
                        LabelKey = $"String.FineTuningAssistant.Complaint.{subItem.Id}.Label"
                    };
                    subItems.Add(command);
                }

                group.Items.AddRange(subItems);
                groups.Add(group);
            }

            newItems.AddRange(groups);
            // All topic groups are replaced in a single Reset.
            topicsAndComplaintsData.Items.Reset(newItems);
        }

        private void RefreshTopicIdCache(Topic[] groupItems)
        {
            foreach (var topic in groupItems)
            {
                foreach (var complaint in topic.Complaints)
                {
                    // When a complaint id appears under more than one topic, the last one seen
                    // wins.
                    if (complaintIdsCache.ContainsKey(complaint.Id))
                    {
                        complaintIdsCache[complaint.Id] = complaint;
                    }
                    else
                    {
                        complaintIdsCache.Add(complaint.Id, complaint);
                    }
                }
            }
        }

        /// <summary>
        /// Selects the complaint.
        /// </summary>
        /// <param name="complaint">The complaint.</param>
        private void SelectComplaint(Complaint? complaint)
        {
            SelectedComplaint = complaint;
            if (complaint == null)
            {
                SelectedComplaint = null;
                ClearSolutions();
            }

            UpdateGroupCheckState(complaint);
        }

        /// <summary>
        /// Clears the solutions.
        /// </summary>
        private void ClearSolutions()
        {
            Solutions.ClearSolutions();
        }

        /// <summary>
        /// Updates the group radio button check-states to reflect the correct state of checked items.
        /// </summary>        
        /// <param name="complaintItem">Selected complaint item.</param>
        private void UpdateGroupCheckState(Complaint? complaintItem)
        {
            // With no complaint, selectedId is null, so only a radio button with a null Id would
            // compare equal.
            var selectedId = complaintItem?.Id;

            // Each group is expanded exactly when it holds the checked complaint, and every other
            // group is collapsed.
            foreach (var group in topicsAndComplaintsData.Items.OfType<GroupedHierarchicalUIData>())
            {
                // Update child item status
                var isGroupChecked = false;
                foreach (var radioButton in group.Items)
                {
                    var isRadioButtonChecked = string.CompareOrdinal(radioButton.Id, selectedId) == 0;
                    ((UICommand)radioButton).IsChecked = isRadioButtonChecked;
                    isGroupChecked |= isRadioButtonChecked;
                }

                // Expand group
                if (isGroupChecked)
                {
                    if (!group.IsExpanded)
                    {
                        group.IsExpanded = true;
                    }
                }
                else if (group.IsExpanded)
                {
                    group.IsExpanded = false;
                }
            }

            // This must run after the IsChecked flags are set, because SelectedItem is taken from
            // them.
            UpdateSelectedTopicItem();
        }

        /// <summary>
        /// Updates the selected topic item based on the checked complaint item.
        /// </summary>
        private void UpdateSelectedTopicItem()
        {
            foreach (var group in topicsAndComplaintsData.Items.OfType<GroupedHierarchicalUIData>())
            {
                // Update child item status
                group.SelectedItem = group.Items.Cast<UICommand>().FirstOrDefault(f => f.IsChecked);
            }
        }

        /// <summary>
        /// This only sets IsChecked to true and never clears it. Every group holding a command with
        /// this id gets checked.
        /// </summary>
        private void SetGroupToChecked(Complaint complaintItem)
        {
            foreach (var group in topicsAndComplaintsData.Items.OfType<GroupedHierarchicalUIData>())
            {
                var item = group.Items.FirstOrDefault(x => string.CompareOrdinal(x.Id, complaintItem.Id) == 0);
                if (item != null)
                {
                    ((UICommand)item).IsChecked = true;
                }
            }
        }

        private void ExecuteSelectTopicAndComplaint(Topic topic, string complaintId)
        {
            // Clicking the already selected complaint does nothing, so it is neither logged again
            // nor reinitialized.
            if (SelectedComplaint != null && SelectedComplaint.Id == complaintId)
            {
                return;
            }

            // The complaint is looked up by id rather than taken from the closure, so a refresh
            // without a rebuild still gives the current object.
            var selectedComplaint = complaintIdsCache[complaintId];

            // SelectedTopic is set here and then read by Solutions.ReInitialize below.
            SelectedTopic = topic;
            SelectComplaint(selectedComplaint);
            // Solutions are cleared before logging and are then rebuilt from the complaint's
            // solutions at the end of the method.
            ClearSolutions();
            usageLogger.Value.LogFineTuningAssistantItemSelectionEvent(UsageLoggingUtility.CreatePath(selectedCategory, topic, selectedComplaint));
            SetGroupToChecked(selectedComplaint);
            UpdateSelectedTopicItem();
            Solutions.ReInitialize(activeFittingSessionId, availableSides, selectedCategory, SelectedTopic, SelectedComplaint, selectedComplaint.Solutions);
        }

        /// <summary>
        /// The path built here has no complaint, so its section id comes from the topic.
        /// </summary>
        private void LogTopicExpanded(Category? category, Topic topic)
        {
            usageLogger.Value.LogFineTuningAssistantItemSelectionEvent(UsageLoggingUtility.CreatePath(category, topic));
        }
    }
}
