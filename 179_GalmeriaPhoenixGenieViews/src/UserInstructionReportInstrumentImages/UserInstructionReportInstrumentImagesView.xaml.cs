/*
 * Code-behind for a view based on PhoenixViewBase, not PhoenixReportView; construction loads the
 * content from its paired XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.UserInstructionReportInstrumentImages
  {
  /// <summary>
  /// Interaction logic for UserInstructionReportInstrumentImagesView.xaml
  /// </summary>
  public partial class UserInstructionReportInstrumentImagesView : PhoenixViewBase
    {
    public UserInstructionReportInstrumentImagesView()
      {
      // The XAML markup supplies everything this view shows, so it stays empty if this call is
      // removed.
      InitializeComponent();
      }
    }
  }
