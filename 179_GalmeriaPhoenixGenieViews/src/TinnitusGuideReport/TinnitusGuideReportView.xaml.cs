/*
 * Code-behind for a report view: constructing it runs the PhoenixReportView base constructor, then
 * builds the controls declared in its paired XAML.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TinnitusGuideReport
  {
  /// <summary>
  /// Interaction logic for TinnitusGuideReportView.xaml
  /// </summary>
  public partial class TinnitusGuideReportView : PhoenixReportView
    {
    public TinnitusGuideReportView()
        : base()
      {
      InitializeComponent();
      }
    }
  }
