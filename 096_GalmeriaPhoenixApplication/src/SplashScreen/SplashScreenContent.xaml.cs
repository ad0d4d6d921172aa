namespace Galmeria.Phoenix.Application.SplashScreen;

using System.Windows.Controls;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.SplashScreenBase;
using Galmeria.Phoenix.Composition;

/// <inheritdoc />
[Export(typeof(ISplashScreenContent), IsSingleton = true)]
public partial class SplashScreenContent : SplashScreenContentBase, ISplashScreenContent
{
    private const string CopyrightToken = "String.SplashScreen.CopyrightDate";

    /// <inheritdoc />
    public string CopyrightText { get; set; }

    /// <inheritdoc />
    [ImportingConstructor]
    public SplashScreenContent(IPhoenixVersion phoenixVersion)
    {
        this.InitializeComponent();
        // The factory is keyed by this assembly's short name; GetName().Name is nullable, hence
        // the ! operator.
        this.InitializeContent(new SplashScreenStringsFactory(typeof(SplashScreenContent).Assembly.GetName().Name!), phoenixVersion.TitleMarketVersion);
    }

    /// <inheritdoc />
    protected override void InitializeContent(SplashScreenStringsFactory strings, string phoenixVersion)
    {
        base.InitializeContent(strings, phoenixVersion);
        this.CopyrightText = strings.GetString(CopyrightToken);
    }

    /// <inheritdoc />
    ProgressBar ISplashScreenContent.ProgressBar => this.ProgressBar;
}
