/*
 * Holds one chosen option per acoustic type, forming a single combination as produced by
 * Utilities.BuildOptionsList.
 */
namespace Galmeria.Phoenix.BusinessLogic.AcousticsManager;

public class OptionSetup
{
    public AcousticOption Earpiece { get; set; }

    public AcousticOption Hook { get; set; }

    public AcousticOption Tubing { get; set; }

    public AcousticOption Vent { get; set; }

    public AcousticOption Receiver { get; set; }

    public AcousticOption AttachmentMethod { get; set; }
}
