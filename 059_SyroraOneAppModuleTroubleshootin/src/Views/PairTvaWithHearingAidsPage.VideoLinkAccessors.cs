/*
 * Static accessors read and write the view model's VideoLink and OpenVideoLinkCommand, with every
 * getter reporting through the Active flag whether a view model was present. The Source methods
 * hand back the view model itself.
 */
using System;
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Int = Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class PairTvaWithHearingAidsPage : OneAppContentPage
{
    /// <summary>
    /// A null view model yields default, which is (null, false).
    /// </summary>
    static (Uri Val, bool Active) GetVideoLink(Int.PairTvaWithHearingAidsViewModel x) { var l = x; return x is null ? default : (l.VideoLink, true); }
    /// <summary>
    /// Null view models are ignored, so nothing is written.
    /// </summary>
    static void SetVideoLink(Int.PairTvaWithHearingAidsViewModel x, Uri v) { var l = x; if (x is not null) { l.VideoLink = v; } }
    static object VideoLinkSource(Int.PairTvaWithHearingAidsViewModel x) => x;
    /// <summary>
    /// Reads the same VideoLink property as GetVideoLink.
    /// </summary>
    static (Uri Val, bool Active) GetPlayerVideoLink(Int.PairTvaWithHearingAidsViewModel x) { var l = x; return x is null ? default : (l.VideoLink, true); }
    static void SetPlayerVideoLink(Int.PairTvaWithHearingAidsViewModel x, Uri v) { var l = x; if (x is not null) { l.VideoLink = v; } }
    static object PlayerVideoLinkSource(Int.PairTvaWithHearingAidsViewModel x) => x;
    /// <summary>
    /// Has no setter pair.
    /// </summary>
    static (ICommand Val, bool Active) GetOpenVideoLinkCommand(Int.PairTvaWithHearingAidsViewModel x) { var l = x; return x is null ? default : (l.OpenVideoLinkCommand, true); }
    static object OpenVideoLinkCommandSource(Int.PairTvaWithHearingAidsViewModel x) => x;
}
