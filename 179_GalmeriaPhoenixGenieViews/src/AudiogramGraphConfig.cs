using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
  /// <inheritdoc cref="IAudiogramGraphConfig" />
  /// <remarks>
  /// No file held an implementation. The audiogram graphs (client audiogram, audiogram graph, in-situ graph) ask it
  /// per type and rebuild their curves when the DisplayCurvePoints preference changes, so every type follows that preference.
  /// </remarks>
  [Export(typeof(IAudiogramGraphConfig), IsSingleton = true)]
  public sealed class AudiogramGraphConfig : IAudiogramGraphConfig
  {
    private readonly Lazy<IPreferenceManager> preferenceManager;

    [ImportingConstructor]
    public AudiogramGraphConfig(Lazy<IPreferenceManager> preferenceManager)
    {
      this.preferenceManager = preferenceManager;
    }

    public bool DisplayAudiogramPoints(AudiogramSupport.AudiogramType audiogramType)
    {
      return this.preferenceManager.Value.GetPreference<bool>(GraphPreferencePaths.DisplayCurvePointsPath);
    }
  }
}
