namespace Galmeria.Phoenix.GenieViews.BasicFitting
{
    /// <summary>
    /// Names of the panels the basic fitting screen hosts (written from BasicFittingViewModel, its only caller;
    /// BasicFittingControlsModule registers the controls panel as "BasicFittingControlsView").
    /// </summary>
    public static class StaticResourceNames
    {
        public const string BasicFittingControlsViewName = "BasicFittingControlsView";
    }
}
