/*
 * Holds the client list as a tree of clients with child sessions on top of TreeSource, keeping
 * three collections in step: sortableItems (the top-level clients), flatItemsCache (the flattened
 * rows) and Items. The removal methods take clients or sessions out of each of these. Small client
 * batches are removed from Items directly, while batches over 100 rebuild Items from
 * flatItemsCache. Selection changes flow through SelectedItemAdditionalLogic into SelectedClient
 * and SelectedSession. CoerceSelectedItemsCommand trims a multi-selection so that clients and
 * sessions are mixed only where its modifier-key rules allow.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ClientList
{
  public class ClientsSource : TreeSource<IClientData>
  {
    public ClientsSource() : base(new List<IClientData>())
    {
      // The command receives the selection list together with the modifier keys held, and edits
      // that list in place.
      CoerceSelectedItemsCommand = new RelayCommand<Tuple<System.Collections.IList, ModifierKeys>>(CoerceSelectedItems);
    }

    public ICommand CoerceSelectedItemsCommand { get; }

    public IClientData RemoveSessions(OfficeSessionId[] sessionIds)
    {
      // An empty array returns null before any lookup.
      if (sessionIds.Length == 0) return null;

      List<OfficeClientId> clientIds = sessionIds.Select(id => id.ClientId).ToList();

      // Only the first client that has children and owns at least one of the given sessions is
      // chosen, so session ids belonging to a second client are not removed by this call.
      IClientData client = sortableItems
        .Where(c => clientIds.Contains(c.ClientId))
        .Where(c => c.HasChildren)
        .Where(c => c.Sessions.Any(i => sessionIds.Contains(i.OfficeSessionId)))
        .FirstOrDefault();

      if (client == null)
      {
        return null;
      }
      // Ids that do not match a session under the chosen client are skipped.
      foreach (OfficeSessionId id in sessionIds)
      {
        if (client.HasChildren)
        {
          ISessionData session = client.Sessions.FirstOrDefault(c => c.OfficeSessionId == id);
          if (session != null)
          {
            client.Sessions.Remove(session);
          }
        }
      }

      // Once Sessions has shrunk, the client and its expanded rows are refreshed so the tree
      // matches the remaining sessions.
      client.Refresh();
      RefreshExpandedItem(client);

      return client;
    }

    public IClientData SelectedClient
    {
      get => GetBackingValue<IClientData>(nameof(SelectedClient));
      set => SetBackingValue(value, nameof(SelectedClient));
    }

    public ISessionData SelectedSession
    {
      get => GetBackingValue<ISessionData>(nameof(SelectedSession));
      set => SetBackingValue(value, nameof(SelectedSession));
    }

    public void RemoveSelectedClients()
    {
      if (SelectedItems != null)
      {
        // Sessions in the selection are ignored; only selected clients are removed.
        IEnumerable<OfficeClientId> clientIds = SelectedItems.OfType<IClientData>().Select(c => c.ClientId);
        RemoveClients(clientIds.ToArray());
      }
    }

    public void RemoveClients(OfficeClientId[] clientIds)
    {
      if (clientIds == null || !clientIds.Any())
      {
        return;
      }

      // Above 100 ids, Items is rebuilt once from flatItemsCache; 100 or fewer go through
      // Items.RemoveRange, so 101 ids take the rebuild path and 100 do not.
      if (clientIds.Length > 100)
      {
        RemoveSelectedClientsAndUpdateClientsDataSource(clientIds);
      }
      else
      {
        RemoveSelectedClientsDirectlyFromSourceCollection(clientIds);
      }
    }

    public void SetIsRemovedForSelectedSessions(bool isRemoved)
    {
      if (SelectedItems != null)
      {
        foreach (ISessionData session in SelectedItems.OfType<ISessionData>())
        {
          session.IsRemoved = isRemoved;
        }
      }
    }

    public void MarkSelectedClientsAsRemoved()
    {
      // Only flags are set and nothing leaves the collections; every session of a selected client
      // is flagged as well.
      if (SelectedItems != null)
      {
        foreach (IClientData client in SelectedItems.OfType<IClientData>())
        {
          client.IsRemoved = true;
          if (client.HasChildren)
          {
            foreach (ISessionData session in client.Sessions)
            {
              session.IsRemoved = true;
            }
          }
        }
      }
    }

    public IClientData GetClient(int clientIndex)
    {
      // The index goes straight to sortableItems with no range check.
      return sortableItems[clientIndex];
    }

    public IEnumerable<IClientData> GetClientsRange(int startIndex, int endIndex)
    {
      // endIndex is exclusive, so (2, 5) yields the clients at 2, 3 and 4; an endIndex at or below
      // startIndex yields nothing.
      return sortableItems.Skip(startIndex).Take(endIndex - startIndex);
    }

    public void RemoveSelectedSessions()
    {
      if (SelectedItems != null)
      {
        // Copied to a list before any removal so the loop works on a fixed snapshot.
        List<ISessionData> selectedSessions = SelectedItems.OfType<ISessionData>().ToList();

        foreach (ISessionData session in selectedSessions)
        {
          ((session.Parent as IClientData).Sessions).Remove(session);
          // Each session leaves its parent's Sessions, flatItemsCache and Items; the cast expects
          // every selected session's Parent to be a client.
          flatItemsCache.Remove(session);
        }

        Items.RemoveRange(selectedSessions);
      }
    }

    #region Base Class Overrides

    /// <summary>
    /// Selecting a session also makes its parent the SelectedClient; selecting a client sets
    /// SelectedSession to its session marked IsDefault, or null if there is none.
    /// </summary>
    protected override void SelectedItemAdditionalLogic(object value)
    {
      IClientData client = GetSelectedClientFromItem(value);
      SelectedClient = client;

      ISessionData session = GetSelectedSessionFromItem(value);
      SelectedSession = session;
    }

    #endregion


    #region Private Methods

    private static IClientData GetSelectedClientFromItem(object value)
    {
      return value is IClientData client
        ? client
        : (value is ISessionData session ? session.Parent as IClientData : null);
    }

    private static ISessionData GetSelectedSessionFromItem(object value)
    {
      return value is ISessionData session
        ? session
        : (value is IClientData client ? client.Sessions.FirstOrDefault(s => s.IsDefault) : null);
    }

    /// <summary>
    /// Each found client is removed from sortableItems and flatItemsCache, and its session rows are
    /// also collected when it is expanded with children; Items is then trimmed in a single
    /// RemoveRange.
    /// </summary>
    private void RemoveSelectedClientsDirectlyFromSourceCollection(IEnumerable<OfficeClientId> clientIds)
    {
      List<IHierarchicalItem> itemsToRemove = new List<IHierarchicalItem>();

      foreach (OfficeClientId id in clientIds)
      {
        IClientData client =
          sortableItems.FirstOrDefault(c => c.ClientId == id);
        if (client != null)
        {
          sortableItems.Remove(client);
          flatItemsCache.Remove(client);
          itemsToRemove.Add(client);

          if (client.IsExpanded && client.HasChildren)
          {
            foreach (ISessionData session in client.Sessions)
            {
              flatItemsCache.Remove(session);
              itemsToRemove.Add(session);
            }
          }
        }
      }

      Items.RemoveRange(itemsToRemove);
    }

    private void RemoveSelectedClientsAndUpdateClientsDataSource(IEnumerable<OfficeClientId> clientIds)
    {
      // Set only when a removed client was present in flatItemsCache, so Items is rebuilt only if
      // the flat list really changed.
      bool flatListChanged = false;

      foreach (OfficeClientId id in clientIds)
      {
        IClientData client = sortableItems.FirstOrDefault(c => c.ClientId == id);
        if (client != null)
        {
          sortableItems.Remove(client);
          flatListChanged |= flatItemsCache.Remove(client);

          if (client.IsExpanded && client.HasChildren)
          {
            foreach (ISessionData session in client.Sessions)
            {
              flatItemsCache.Remove(session);
            }
          }
        }
      }

      if (flatListChanged)
      {
        UpdateItemsDataSource(flatItemsCache);
      }

    }

    /// <summary>
    /// Acts only on selections of two or more. Shift with both kinds selected replaces each session
    /// by its parent client. Ctrl keeps the kind of the first item and drops the other kind.
    /// Otherwise, if the last item's kind differs from any other selected item, only the last item
    /// stays; e.g. a plain selection [clientA, sessionB] becomes [sessionB].
    /// </summary>
    private static void CoerceSelectedItems(Tuple<System.Collections.IList, ModifierKeys> selectionInput)
    {
      System.Collections.IList selection = selectionInput.Item1;
      ModifierKeys modifierKeys = selectionInput.Item2;

      if (selection != null && selection.Count > 1)
      {
				// A copy is taken because the branches below add to and remove from selection
				// while iterating.
				List<object> selectedItems = selection.Cast<object>().ToList();
        object firstItem = selectedItems.First();
        object lastItem = selectedItems.Last();
        bool containsSession = selectedItems.OfType<ISessionData>().Any();
        bool containsClient = selectedItems.OfType<IClientData>().Any();

        if (modifierKeys.HasFlag(ModifierKeys.Shift) && containsClient && containsSession)
        {
          foreach (ISessionData session in selectedItems.OfType<ISessionData>())
          {
            selection.Remove(session);
            // The Contains check keeps a parent from being added twice when several of its
            // sessions were selected.
            if (!selection.Contains(session.Parent))
            {
              selection.Add(session.Parent);
            }
          }
        }
        else if (modifierKeys.HasFlag(ModifierKeys.Control))
        {
          switch (firstItem)
          {
            case IClientData _ when containsSession:
              RemoveItemsOfTypeFromSelection<ISessionData>(selectedItems, selection);
              break;
            case ISessionData _ when containsClient:
              RemoveItemsOfTypeFromSelection<IClientData>(selectedItems, selection);
              break;
            default:
              break;
          }
        }
        else
        {
          if (lastItem is IClientData && containsSession)
          {
            KeepSingleItem(selection, lastItem);
          }
          else if (lastItem is ISessionData && containsClient)
          {
            KeepSingleItem(selection, lastItem);
          }
        }
      }
    }

    private static void RemoveItemsOfTypeFromSelection<TSelectionItem>(IEnumerable<object> selectedItems, System.Collections.IList selection)
      where TSelectionItem : IHierarchicalItem
    {
      foreach (TSelectionItem item in selectedItems.OfType<TSelectionItem>())
      {
        selection.Remove(item);
      }
    }

    private static void KeepSingleItem(System.Collections.IList selection, object lastItem)
    {
      selection.Clear();
      selection.Add(lastItem);
    }

    #endregion

  }
}
