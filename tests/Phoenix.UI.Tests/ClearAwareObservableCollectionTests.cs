using System.Collections.Generic;
using System.Collections.Specialized;
using Galmeria.Phoenix.CommonUI;

namespace Phoenix.UI.Tests;

/// <summary>
/// 172's ClearAwareObservableCollection, the list 179's connection module keeps its detected instruments in.
/// </summary>
public class ClearAwareObservableCollectionTests
{
    [Fact]
    public void A_listener_that_subscribes_another_while_an_item_is_added_does_not_break_the_add()
    {
        var instruments = new ClearAwareObservableCollection<string>(dispatcher: null);
        var seenByLaterListener = new List<NotifyCollectionChangedAction>();
        // The first detected instrument opens a screen that starts listening to the list.
        instruments.CollectionChanged += (_, _) =>
        {
            if (instruments.Count == 1)
            {
                instruments.CollectionChanged += (_, e) => seenByLaterListener.Add(e.Action);
            }
        };

        instruments.Add("Left");
        instruments.Add("Right");

        Assert.Equal(new[] { "Left", "Right" }, instruments);
        Assert.Equal(new[] { NotifyCollectionChangedAction.Add }, seenByLaterListener);
    }
}
