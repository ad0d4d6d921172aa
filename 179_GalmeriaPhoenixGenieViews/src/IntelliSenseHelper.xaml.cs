using System.Windows;

namespace Galmeria.Phoenix.GenieViews
{
  /// <summary>
  /// Interaction logic for IntelliSenseHelper.xaml
  /// </summary>
  public partial class IntelliSenseHelper : System.Windows.Application
  {
    #region Public CTor

    /// <summary>
    ///   Initializes a new instance of the <see cref="IntelliSenseHelper" /> class.
    /// </summary>
    public IntelliSenseHelper()
    {
    }
    #endregion
  }
}
