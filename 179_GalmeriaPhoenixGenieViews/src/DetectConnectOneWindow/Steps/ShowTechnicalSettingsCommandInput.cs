/*
 * Carries a continue callback and a content key for showing technical settings.
 */
using System;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    public class ShowTechnicalSettingsCommandInput
    {
        public Action ContinueCallback { get; set; }
        public string ContentKey { get; set; }
    }
}
