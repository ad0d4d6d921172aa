/*
 * Holds one instrument's data together with a hierarchical UI command for its settings, as two
 * settable properties with no logic of their own.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieCustomControls;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps;

public class SelectSettingsData
{
    public IInstrumentData InstrumentData { get; set; }
    public HierarchicalUICommand Settings { get; set; }
}
