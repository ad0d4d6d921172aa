using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support
{
  /// <summary>
  /// TaskPaneEmbeddedControl contains details for a control that is to be embedded into the task pane control group.
  /// </summary>
  [Serializable]
  [XmlRoot(ElementName = "Control")]
  public class TaskPaneEmbeddedControl : TaskPaneTask
  {
    /// <summary>
    /// Deserializer needs a public parameterless constructor; all attributes and key defaults come
    /// from TaskPaneTask.
    /// </summary>
    public TaskPaneEmbeddedControl()
    {
    }
  }
}
