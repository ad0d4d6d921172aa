/*
 * Turns one ProgramConfig into view data for choosing a program. Initialize copies the name,
 * display text, template, general-program flag, whether a side can be assigned, and the
 * rationales, then clears the labels and applies the default rationale and side. Callers can later
 * apply saved slot texts, pick a rationale by name, or derive the side from a left/right slot
 * pair. Rationales exist only for general programs, and the rationale list is made of commands
 * whose execution sets SelectedRationale.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.GenieCustomControls;

namespace Galmeria.Phoenix.GenieViews.ProgramManager;

public class ProgramConfiguration : ProgramConfigurationData
{
    private readonly ProgramConfig programConfig;
    private readonly ISelectionSupport selectionSupport;
    private readonly IProgramInfoProvider programInfoProvider;

    public Side SideAssignment
    {
        get
        {
            return GetBackingValue<Side>();
        }
        set => SetBackingValue(value);
    }

    public string BasedOn
    {
        get
        {
            return GetBackingValue<string>();
        }
        set => SetBackingValue(value);
    }

    /// <summary>
    /// Side choice is offered only when both sides are possible.
    /// </summary>
    public bool CanSelectSide => programConfig.PossibleSides.Length == 2;

    /// <summary>
    /// Side can be assigned only on a binaural selection and only for these templates; the phone
    /// subset defaults to the right side when both sides are possible.
    /// </summary>
    private readonly string[] sideablePrograms = new string[5] { "PTM.Template.PhoneMic", "PTM.Template.AuditoriumCoil", "PTM.Template.AuditoriumMicCoil", "PTM.Template.PhoneCoil", "PTM.Template.PhoneMicCoil" };
    private readonly string[] phoneProgramsIds = new string[3] { "PTM.Template.PhoneMic", "PTM.Template.PhoneCoil", "PTM.Template.PhoneMicCoil" };

    public ProgramConfiguration(ProgramConfig programConfig, ISelectionSupport selectionSupport, IProgramInfoProvider programInfoProvider)
    {
        this.programConfig = programConfig;
        this.selectionSupport = selectionSupport;
        this.programInfoProvider = programInfoProvider;
        Initialize();
    }

    public void SetCustomLabels(SlotDescription customLabel)
    {
        // Only a non-default label becomes the program name; a default or missing label leaves it
        // empty.
        ProgramName = ((customLabel != null && !customLabel.IsLabelDefault) ? customLabel.Label : string.Empty);
        InternalNote = customLabel?.Comment ?? string.Empty;
        AdditionalInformation = customLabel?.AdditionalExplanationForClient ?? string.Empty;
    }

    public void ConfigureRationale(string rationaleName)
    {
        // The name must match an Id in Rationales, since First throws when nothing matches.
        SelectedRationale = Rationales.Items.First((UIDataItem x) => x.Id == rationaleName);
    }

    public void SetSideAssignment(Sideable<SlotConfiguration> config)
    {
        // A shadow on one side assigns the program to the other side, and two non-shadow entries
        // mean bilateral. When only one side is present without a shadow, the current assignment
        // is kept.
        if (config.Left != null && config.Left.ProgramValue.IsShadow)
        {
            SideAssignment = Side.Right;
        }
        else if (config.Right != null && config.Right.ProgramValue.IsShadow)
        {
            SideAssignment = Side.Left;
        }
        else if (config.Left != null && config.Right != null && !config.Right.ProgramValue.IsShadow && !config.Left.ProgramValue.IsShadow)
        {
            SideAssignment = Side.Bilateral;
        }
    }

    public void SetDefaultRationale()
    {
        if (base.IsGeneralProgram)
        {
            // Picks the first rationale whose IsSelectable value is true, then the list item with
            // that name; when none qualifies the selection becomes null.
            SelectedRationale = Rationales?.Items.FirstOrDefault((UIDataItem x) => x.Id == ProgramRationales.FirstOrDefault((Rationale y) => y.IsSelectable?.Value == true)?.Name);
        }
    }

    public void SetDefaultSide()
    {
        // No possible sides means no assignment.
        if (programConfig.PossibleSides == null || programConfig.PossibleSides.Length == 0)
        {
            SideAssignment = Side.None;
            return;
        }

        if (programConfig.PossibleSides?.Length == 2)
        {
            SideAssignment = ((!phoneProgramsIds.Contains(base.Name)) ? Side.Bilateral : Side.Right);
            return;
        }

        // Here exactly one possible side is expected; Single throws when there are more.
        SideAssignment = ((programConfig.PossibleSides.Single() == StrictSide.Left) ? Side.Left : Side.Right);
    }

    public void ClearLabels()
    {
        ProgramName = string.Empty;
        InternalNote = string.Empty;
        AdditionalInformation = string.Empty;
    }

    private void Initialize()
    {
        base.Name = programConfig.ProgramValue.Name;
        base.DisplayName = programInfoProvider.GetProgramDisplayString(programConfig.ProgramValue);
        base.ProgramTemplate = programConfig.ProgramValue;
        base.IsGeneralProgram = programInfoProvider.IsGeneralProgram(Name);
        base.CanSideBeAssigned = selectionSupport.IsBinaural && sideablePrograms.Contains(programConfig.ProgramValue.Name);
        // Both rationale members are set before SetDefaultRationale reads them, and Name is set
        // before SetDefaultSide checks it against the phone list.
        base.ProgramRationales = (base.IsGeneralProgram ? programConfig.Rationales : null);
        base.Rationales = (base.IsGeneralProgram ? CreateRationales(programConfig.Rationales) : null);
        BasedOn = programInfoProvider.GetProgramBasedOnLabelKey(programConfig).GetString();
        ClearLabels();
        SetDefaultRationale();
        SetDefaultSide();
    }

    private HierarchicalUIData CreateRationales(Rationale[] rationales)
    {
        HierarchicalUIData hierarchicalUIData = new HierarchicalUIData();
        foreach (Rationale rationale in rationales)
        {
            hierarchicalUIData.Items.Add(new UICommand(delegate
            {
                SelectRationale(rationale.Name);
            }, () => rationale == null || (rationale.IsSelectable?.Value ?? false))
            {
                // The label key is built from the rationale name, which also serves as the Id that
                // ConfigureRationale and SelectRationale match.
                LabelKey = "String.Common.Rationale." + rationale.Name,
                Id = rationale.Name,
                DescriptionKey = GetToolTipKeyForRationale(rationale)
            });
        }

        return hierarchicalUIData;
    }

    private void SelectRationale(string rationaleName)
    {
        SelectedRationale = Rationales.Items.First((UIDataItem x) => x.Id == rationaleName);
    }

    private static string GetToolTipKeyForRationale(Rationale rationale)
    {
        // A tooltip key is returned only for the FreeField90Deg limitation; a missing IsSelectable
        // gives a null Reason and so no tooltip.
        if (rationale == null || rationale.IsSelectable?.Reason != RationaleLimitation.FreeField90Deg)
        {
            return null;
        }

        return "String.ProgramManager.Program.NotSelectable.FreeField90Deg.Description";
    }
}
