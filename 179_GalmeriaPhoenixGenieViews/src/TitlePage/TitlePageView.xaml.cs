/*
 * Constructing this title page view runs the PhoenixReportView base constructor, then builds the
 * controls declared in its XAML.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TitlePage
  {
  /// <summary>
  /// Interaction logic for TitlePageView.xaml
  /// </summary>
  public partial class TitlePageView : PhoenixReportView
    {
    public TitlePageView()
        : base()
      {
      InitializeComponent();
      }
    }
  }
