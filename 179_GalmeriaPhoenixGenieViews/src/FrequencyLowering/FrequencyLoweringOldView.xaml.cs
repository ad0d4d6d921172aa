namespace Galmeria.Phoenix.GenieViews.FrequencyLowering
{
    /// <summary>
    /// Implements the View part of frequency lowering MVVM.
    /// </summary>
    public partial class FrequencyLoweringOldView
    {
        /// <summary>
        /// Right ear graph sits in column 0 and left in column 1, matching the screen's
        /// right-then-left layout.
        /// </summary>
        public FrequencyLoweringOldView()
        {
            InitializeComponent();
        }
    }
}
