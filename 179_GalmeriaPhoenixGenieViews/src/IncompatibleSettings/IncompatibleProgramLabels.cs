/*
 * Reports program-name mismatches between the two sides for a session and resolves them.
 * IncompatibleSettings turns the program manager's per-side slot descriptions into display items
 * holding only a label, and ResolveConflict returns a single ProgramName decision for the side the
 * user chose.
 */
namespace Galmeria.Phoenix.GenieViews.IncompatibleSettings;

using CommonUI;
using CommonUI.Support;
using CommonUI.Support.ConnectDetect;
using BusinessLogic;
using BusinessLogic.DetectConnectManager;
using BusinessLogic.ProgramManager;
using Syrora.AudiologyService; // BinauralSettingsType (as 174's connect-flow files name it)
using System;
using System.Collections.Generic;
using Composition;
using SideableExtensions = Galmeria.Phoenix.SideableExtensions; // held by 289 (Galmeria.Phoenix)

[Export(typeof(IIncompatibleSettingsHandler), IsSingleton = false)]
public class IncompatibleProgramLabels : IIncompatibleSettingsHandler
{
    private readonly Lazy<IProgramManager> programManager;
    private readonly Lazy<IProgramInfoProvider> programInfoProvider;

    [ImportingConstructor]
    public IncompatibleProgramLabels(
        Lazy<IProgramManager> programManager,
        Lazy<IProgramInfoProvider> programInfoProvider)
    {
        this.programManager = programManager;
        this.programInfoProvider = programInfoProvider;
    }

    /// <summary>
    /// Identifies which incompatibility this handler serves.
    /// </summary>
    public Incompatibility Mode => Incompatibility.ProgramNameMismatch;

    public Sideable<UIDataItem[]> IncompatibleSettings(string sessionId)
    {
        Sideable<UIDataItem[]> dataItemSettings = GetProgramLabelDataItems(sessionId);

        // Copies the two arrays into a new Sideable.
        return new Sideable<UIDataItem[]>
        {
            Left = dataItemSettings.Left,
            Right = dataItemSettings.Right
        };
    }

    public BinauralConflictDecision[] ResolveConflict(string sessionId, StrictSide chosenSide)
    {
        // Always returns one decision, whatever the session id; the side the user picked is taken
        // for program names.
        return new[]
        {
            new BinauralConflictDecision
            {
                Conflict = BinauralSettingsType.ProgramName,
                Side = chosenSide
            }
        };
    }

    private Sideable<UIDataItem[]> GetProgramLabelDataItems(string sessionId)
    {
        Sideable<SlotDescription[]> settings = this.programManager.Value.GetProgramLabelMismatch(sessionId, false);
        List<UIDataItem> itemsLeft = new();
        List<UIDataItem> itemsRight = new();
        // Items are built only when both sides have data; otherwise both returned arrays are
        // empty, even if one side had mismatches.
        if (SideableExtensions.HasBoth(settings))
        {
            foreach (var programLabelDataItem in settings.Left)
            {
                UIDataItem dataItem = new UIDataItem();
                // Each slot description becomes one item whose label is the program and label text
                // from the info provider.
                dataItem.Label = this.programInfoProvider.Value.GetProgramAndLabelString(programLabelDataItem, null);

                itemsLeft.Add(dataItem);
            }

            foreach (var programLabelDataItem in settings.Right)
            {
                UIDataItem dataItem = new UIDataItem();
                dataItem.Label = this.programInfoProvider.Value.GetProgramAndLabelString(programLabelDataItem, null);

                itemsRight.Add(dataItem);
            }
        }

        // Left and right keep the order of their slot descriptions and can differ in length.
        return new Sideable<UIDataItem[]>
        {
            Left = itemsLeft.ToArray(),
            Right = itemsRight.ToArray()
        };
    }
}
