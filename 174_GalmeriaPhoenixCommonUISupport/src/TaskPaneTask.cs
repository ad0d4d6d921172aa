using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support
{
  /// <summary>
  /// TaskPaneTask contains the attributes required for invoking a Task Pane Command.
  /// </summary>
  [System.Serializable]
  [XmlInclude(typeof(TaskPaneEmbeddedControl))]
  [XmlRoot(ElementName = "Task")]
  public class TaskPaneTask
  {
    // resource keys
    private const string CommandPrefix = "To_";
    /// <summary>
    /// CommandSuffix is never appended; the default command key is just the prefix plus Id.
    /// </summary>
    private const string CommandSuffix = "";

    private const string StringPrefix = "String.Shell.TaskPane.Task.";
    private const string LabelSuffix = ".Label";
    private const string DescriptionSuffix = ".Description";

    // storage for resource keys
    private string commandKey;
    private string labelKey;
    private string descriptionKey;

    /// <summary>
    /// Gets or sets the Id of the task.
    /// </summary>
    /// <value>The Id value.</value>
    [XmlAttribute]
    public string Id { get; set; }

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
          // With Id "Print" the default command key is "To_Print". It is cached, so setting Id
          // later does not change it.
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
          // With Id "Print" the default label key is "String.Shell.TaskPane.Task.Print.Label".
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
    /// Gets or sets the label resolver key.
    /// </summary>
    /// <value>The LabelResolver key.</value>
    [XmlAttribute]
    public string LabelResolverKey { get; set; }
  }
}
