/*
 * Holds the editable custom label, internal comment and client explanation for one program slot,
 * and tracks unsaved edits with a dirty flag. The constructor builds the save command, fills the
 * slot's display string, then calls Update to load values from a slot description. Update
 * refreshes the active state and the default label on every call, but leaves the three editable
 * texts alone while edits are unsaved, so a refresh does not overwrite text the user is typing.
 * SaveDataCommand and Flush both go through SaveData, which writes the three texts to the custom
 * labels service only when the flag is set, then clears it.
 */
using System;
using System.Windows.Input;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.ProgramManager;

public class CustomLabelData : PhoenixLanguageAwareBase
{
    /// <summary>
    /// Zero-based slot position; it is turned into a ProgramSlot for both the save call and the
    /// display string lookup.
    /// </summary>
    private readonly int index;
    private bool isDirty;
    private readonly Lazy<ICustomLabels> customLabels;
    private readonly Lazy<IProgramInfoProvider> programInfoProvider;

    public ICommand SaveDataCommand { get; set; }

    public string CustomLabel
    {
        get
        {
            return GetBackingValue<string>();
        }
        set
        {
            if (GetBackingValue<string>() != value)
            {
                SetBackingValue(value);
                isDirty = true;
            }
        }
    }

    public string DefaultCustomLabel
    {
        get
        {
            return GetBackingValue<string>();
        }
        private set => SetBackingValue(value);
    }

    public bool IsSlotActive
    {
        get
        {
            return GetBackingValue<bool>();
        }
        set => SetBackingValue(value);
    }

    public string ProgramSlotDisplayString
    {
        get
        {
            return GetBackingValue<string>();
        }
        set => SetBackingValue(value);
    }

    public string CustomComment
    {
        get
        {
            return GetBackingValue<string>();
        }
        set
        {
            if (GetBackingValue<string>() != value)
            {
                SetBackingValue(value);
                isDirty = true;
            }
        }
    }

    public string AdditionalExplanationForClient
    {
        get
        {
            return GetBackingValue<string>();
        }
        set
        {
            if (GetBackingValue<string>() != value)
            {
                SetBackingValue(value);
                isDirty = true;
            }
        }
    }

    public CustomLabelData(int index, Sideable<InstrumentPrograms> currentConfiguration, SlotDescription slotDescription, Lazy<ICustomLabels> customLabels, Lazy<IProgramInfoProvider> programInfoProvider)
    {
        this.index = index;
        this.customLabels = customLabels;
        this.programInfoProvider = programInfoProvider;
        // The command can always execute; with no unsaved edit it simply does nothing.
        SaveDataCommand = new PhoenixCommand(delegate
        {
            SaveData();
        }, (object o) => true);
        UpdateProgramSlotDisplayString();
        Update(currentConfiguration, slotDescription);
    }

    public void Update(Sideable<InstrumentPrograms> currentConfiguration, SlotDescription slotDescription)
    {
        // A slot counts as active when either side has more programs than the index, e.g. index 2
        // is active when one side holds 3 programs.
        IsSlotActive = HasProgram(currentConfiguration, StrictSide.Left, index) || HasProgram(currentConfiguration, StrictSide.Right, index);
        UpdateDefaultCustomLabel(slotDescription);
        // Unsaved edits are kept until they are flushed.
        if (isDirty)
        {
            return;
        }
        // A default label is not treated as custom, so it goes to DefaultCustomLabel and
        // CustomLabel becomes null.
        CustomLabel = ((slotDescription != null && !slotDescription.IsLabelDefault) ? slotDescription.Label : null);
        CustomComment = slotDescription?.Comment;
        AdditionalExplanationForClient = slotDescription?.AdditionalExplanationForClient;
        // The three setters above set the dirty flag whenever a loaded value differs from the
        // current one, so it has to be cleared again after loading.
        isDirty = false;
    }

    private static bool HasProgram(Sideable<InstrumentPrograms> programConfiguration, StrictSide side, int programIndex)
    {
        if (programConfiguration == null)
        {
            return false;
        }
        // A missing side or program array makes the lifted comparison false, so it counts as no
        // program.
        return programConfiguration.Value(side)?.Programs?.Length > programIndex;
    }

    private void SaveData()
    {
        if (isDirty)
        {
            // Save order matters to callers: edits made after this call set the flag again and are
            // saved by the next SaveData.
            customLabels.Value.SetCustomLabel(index.ToProgramSlot(), CustomLabel, CustomComment, AdditionalExplanationForClient);
            isDirty = false;
        }
    }

    [LanguageChangeAware]
    private void UpdateProgramSlotDisplayString()
    {
        ProgramSlotDisplayString = programInfoProvider.Value.GetProgramSlotDisplayString(index.ToProgramSlot());
    }

    private void UpdateDefaultCustomLabel(SlotDescription slotDescription)
    {
        // Only a default label is shown here; a custom label leaves this null.
        DefaultCustomLabel = ((slotDescription?.IsLabelDefault == true) ? slotDescription.Label : null);
    }

    public void Flush()
    {
        SaveData();
    }
}
