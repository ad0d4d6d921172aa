/*
 * Draws a progress indicator by sizing two boxes, a main bar and a slightly wider shadow bar, to a
 * fraction of the control's width. Changes to Progress and to Width both lead to UpdateProgress,
 * which limits the value, works out both widths and animates the two boxes together. A value of
 * zero or below collapses both boxes at once, without animating.
 */
namespace Syrora.OneApp.Module.WFU.UI.Views;

public partial class ProgressBar
{
    private const string ProgressAnimationHandle = "ProgressAnimation";
    
    private const double ProgressShadowOffset = 4;
    
    private const double ProgressMinimumWidth = 16;

    [Bindables.Maui.BindableProperty(typeof(string))]
    public static readonly Microsoft.Maui.Controls.BindableProperty HeaderProperty;

    [Bindables.Maui.BindableProperty(typeof(double), OnPropertyChanged="OnProgressPropertyChanged")]
    public static readonly Microsoft.Maui.Controls.BindableProperty ProgressProperty;

    private static void OnProgressPropertyChanged(Microsoft.Maui.Controls.BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is ProgressBar progressBar && newValue is double progress)
        {
            progressBar.UpdateProgress(progress);
        }
    }

    public ProgressBar()
    {
        this.InitializeComponent();
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        // A new Width means new pixel sizes for the same fraction, so the bar is recomputed after
        // layout or a resize.
        if (!(propertyName == "Width"))
            return;
        this.UpdateProgress(this.Progress);
    }

    private void UpdateProgress(double currentProgress)
    {
        double width = this.Width;
        // Before the first layout Width is not positive, so nothing is sized yet; the later Width
        // change redraws the bar.
        if (width <= 0.0)
            return;
        if (currentProgress <= 0.0)
        {
            this.MainBox.WidthRequest = 0.0;
            this.ShadowBox.WidthRequest = 0.0;
        }
        else
        {
            if (currentProgress > 1.0)
                currentProgress = 1.0;
            // For example, a width of 300 and progress 0.5 give 150, while progress 0.02 gives 6,
            // which is raised to the 16 minimum.
            double newWidth = ProgressBar.CalculateProgressWidth(currentProgress, width);
            double newShadowWidth = ProgressBar.CalculateShadowProgressWidth(newWidth, width);
            this.AnimateProgress(newWidth, newShadowWidth);
        }
    }

    private static double CalculateProgressWidth(double currentProgress, double controlWidth)
    {
        return Math.Max(controlWidth * currentProgress, ProgressBar.ProgressMinimumWidth);
    }

    private static double CalculateShadowProgressWidth(double progressWidth, double controlWidth)
    {
        // The shadow is 4 wider than the bar and at least 20: a 150 bar gives 154, and a 16 bar
        // gives 20.
        return Math.Clamp(progressWidth + ProgressShadowOffset, 20.0, controlWidth);
    }

    private void AnimateProgress(double newWidth, double newShadowWidth)
    {
        // Stopping the running animation by its handle lets a new target start from the boxes'
        // current widths.
        this.AbortAnimation(ProgressAnimationHandle);
        Microsoft.Maui.Controls.Animation mainBoxAnimation = new Microsoft.Maui.Controls.Animation(x => this.MainBox.WidthRequest = x, this.MainBox.Width, newWidth);
        Microsoft.Maui.Controls.Animation shadowBoxAnimation = new Microsoft.Maui.Controls.Animation(x => this.ShadowBox.WidthRequest = x, this.ShadowBox.Width, newShadowWidth);
        Microsoft.Maui.Controls.Animation progressAnimation = new Microsoft.Maui.Controls.Animation();
        progressAnimation.Add(0.0, 1.0, mainBoxAnimation);
        progressAnimation.Add(0.0, 1.0, shadowBoxAnimation);
        // Steps every 16 ms over 250 ms in total, easing out.
        progressAnimation.Commit(this, ProgressAnimationHandle, 16U, 250U, Easing.SinOut);
    }
}
