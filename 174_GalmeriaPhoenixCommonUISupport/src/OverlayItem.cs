/*
 * In-memory overlay condition pairing a view id with its condition type. The type decides whether
 * Contains compares the id with the active overlay or with any open one.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [DebuggerDisplay(nameof(OverlayItem.Id)+"="+"{"+nameof(OverlayItem.Id)+"}, Type="+"{"+nameof(OverlayItem.Type)+"}")]
    internal class OverlayItem
    {
        public string Id { get; set; }

        public OverlayConditionType Type { get; set; }
    }
}
