using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support
{
  /// <summary>
  /// OrganizerStep displays data for a step within the organizer control group.
  /// </summary>
  [System.Serializable]
  public class OrganizerStep
  {
    // resource keys
    private const string CommandPrefix = "To_";
    /// <summary>
    /// CommandSuffix is never appended; the default command key is just the prefix plus Id.
    /// </summary>
    private const string CommandSuffix = "";

    private const string StringPrefix = "String.Shell.Organizer.";
    private const string LabelSuffix = ".Label";
    private const string DescriptionSuffix = ".Description";

    // storage for resource keys
    private string commandKey;
    private string labelKey;
    private string descriptionKey;

    /// <summary>
    /// Gets or sets Id.
    /// </summary>
    /// <value>The Id value.</value>
    [XmlAttribute]
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets EmbeddedControlViewname.
    /// </summary>
    /// <value>The EmbeddedControlViewname value.</value>
    [XmlAttribute]
    public string EmbeddedControlViewname { get; set; }

    /// <summary>
    /// Gets or sets the command key.
    /// </summary>
    /// <value>
    /// The command key.
    /// </value>
    [XmlAttribute("Command")]
    public string CommandKey
    {
      get
      {
        // A null or empty stored key is rebuilt from Id, so an empty Command attribute in XML
        // still yields "To_" plus Id. The result is cached, so changing Id afterwards does not
        // change the key.
        if (string.IsNullOrEmpty(commandKey))
        {
          commandKey = CommandPrefix + Id;
        }

        return commandKey;
      }

      set
      {
        commandKey = value;
      }
    }

    /// <summary>
    /// Gets or sets the label key.
    /// </summary>
    /// <value>
    /// The label key.
    /// </value>
    [XmlAttribute]
    public string LabelKey
    {
      get
      {
        if (string.IsNullOrEmpty(labelKey))
        {
          // With Id "Fitting" the default label key is "String.Shell.Organizer.Fitting.Label".
          labelKey = StringPrefix + Id + LabelSuffix;
        }

        return labelKey;
      }

      set
      {
        labelKey = value;
      }
    }

    /// <summary>
    /// Gets or sets the description key.
    /// </summary>
    /// <value>
    /// The description key.
    /// </value>
    [XmlAttribute]
    public string DescriptionKey
    {
      get
      {
        if (string.IsNullOrEmpty(descriptionKey))
        {
          // Built and cached on first read like LabelKey; an explicit attribute value wins over
          // the derived key.
          descriptionKey = StringPrefix + Id + DescriptionSuffix;
        }

        return descriptionKey;
      }

      set
      {
        descriptionKey = value;
      }
    }

    /// <summary>
    /// Gets or sets the graphic key.
    /// </summary>
    /// <value>The icon value.</value>
    [XmlAttribute]
    public string GraphicKey { get; set; }

    /// <summary>
    /// Gets or sets TaskGroups.
    /// </summary>
    /// <value>The TaskGroups value.</value>
    [XmlElement("TaskGroup")]
    public List<TaskPaneGroup> TaskGroups { get; set; }

    /// <summary>
    /// The list starts empty so a step with no TaskGroup elements still has a non-null collection.
    /// </summary>
    public OrganizerStep()
    {
      TaskGroups = new List<TaskPaneGroup>();
    }
  }
}
