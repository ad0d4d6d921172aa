using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support
{
  /// <summary>
  /// TaskPaneGroup contains a group of TaskPaneTasks.
  /// </summary>
  [System.Serializable]
  [XmlRoot(ElementName = "TaskGroup")]
  public class TaskPaneGroup
  {
    // resource keys
    private const string StringPrefix = "String.Shell.TaskPane.Group.";
    private const string LabelSuffix = ".Label";
    private const string DescriptionSuffix = ".Description";
    private const string CommandPrefix = "To_";
    /// <summary>
    /// CommandSuffix is never appended; the default command key is just the prefix plus Id.
    /// </summary>
    private const string CommandSuffix = "";

    // storage for resource keys
    private string labelKey;
    private string descriptionKey;
    private string commandKey;

    /// <summary>
    /// Gets or sets the Id of this group.
    /// </summary>
    /// <value>The Id value.</value>
    [XmlAttribute]
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the task pane group is collapsible.
    /// </summary>
    /// <value><c>true</c> if collapsible; otherwise, <c>false</c>.</value>
    [XmlAttribute]
    public bool Collapsible { get; set; }

    /// <summary>
    /// Absent in XML, this and Collapsible deserialize as false.
    /// </summary>
    [XmlAttribute]
    public bool SingleItemGroup { get; set; }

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
          // With Id "Tools" the default label key is "String.Shell.TaskPane.Group.Tools.Label".
          // The key is cached on first read, so Id must be set before it is read.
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
          // An explicit XML value is kept; only a null or empty value falls back to the Id-based
          // key.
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
        if (string.IsNullOrEmpty(commandKey))
        {
          // With Id "Tools" the default command key is "To_Tools".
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
    /// Gets or sets the Tasks and possibly embedded controls contained within the task pane group.
    /// </summary>
    /// <value>The Tasks value.</value>
    [XmlElement("Task", typeof(TaskPaneTask)), XmlElement("Control", typeof(TaskPaneEmbeddedControl))]
    public List<TaskPaneTask> Tasks { get; set; }

    /// <summary>
    /// Tasks starts empty; both Task and Control elements are added to this one list in document
    /// order.
    /// </summary>
    public TaskPaneGroup()
    {
      Tasks = new List<TaskPaneTask>();
    }
  }
}
