namespace Syrora.OneApp.Module.AboutTheApp.UI.AppInfo;
using Syrora.OneApp.Module.AboutTheApp.Core.AppInfo;
using Syrora.OneApp.Lib.UI.Services.ThemeScope;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;

public partial class AppInfoView : OneAppContentPage
{
}
