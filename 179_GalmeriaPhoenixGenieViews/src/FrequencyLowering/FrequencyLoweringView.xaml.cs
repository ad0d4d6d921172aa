namespace Galmeria.Phoenix.GenieViews.FrequencyLowering
{
    /// <summary>
    /// Implements the View part of frequency lowering MVVM.
    /// </summary>
    public partial class FrequencyLoweringView
    {
        /// <summary>
        /// Ear panels come from bound RightChannelContent and LeftChannelContent, right ear in
        /// column 0.
        /// </summary>
        public FrequencyLoweringView()
        {
            InitializeComponent();
        }
    }
}
