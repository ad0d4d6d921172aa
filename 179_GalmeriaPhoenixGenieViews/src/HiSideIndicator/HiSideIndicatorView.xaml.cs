/*
 * Code-behind for a XAML view derived from PhoenixViewBase, whose only work is loading its markup.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.HiSideIndicator
{
    /// <summary>
    /// HiSideIndicatorView.xaml의 상호 작용 논리
    /// </summary>
    public partial class HiSideIndicatorView : PhoenixViewBase
    {
        public HiSideIndicatorView()
        {
            // Builds the controls declared in the XAML; named elements stay null until this call
            // runs.
            InitializeComponent();
        }
    }
}
