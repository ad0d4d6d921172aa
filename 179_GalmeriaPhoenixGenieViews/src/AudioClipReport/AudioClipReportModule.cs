namespace Galmeria.Phoenix.GenieViews.AudioClipReport;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

/// <summary>
/// Audio Clip Report Module
/// </summary>
[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class AudioClipReportModule : Module
{
	/// <summary>
	/// Initializes a new instance of the <see cref="AudioClipReportModule"/>.
	/// </summary>
	/// <param name="moduleSupport">The module support.</param>
	[ImportingConstructor]
	public AudioClipReportModule(IModuleSupport moduleSupport)
		: base(moduleSupport)
	{ }

	/// <inheritdoc/>
	public override void Initialize()
	{
		// Registers a new view and view model pair for this view name in the report region; the
		// module is exported as a singleton, so this registration runs once per module instance.
		base.RegisterViewFactory<AudioClipReportView, AudioClipReportViewModel>("UserInstructionsAudioClipView", "ReportRegion");
	}
}
