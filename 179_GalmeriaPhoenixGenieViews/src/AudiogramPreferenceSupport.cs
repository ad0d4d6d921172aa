using System;
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
  /// <inheritdoc cref="IAudiogramPreferenceSupport" />
  [Export(typeof(IAudiogramPreferenceSupport), IsSingleton = true)]
  public sealed class AudiogramPreferenceSupport : IAudiogramPreferenceSupport
  {
    /// <summary>
    /// Prefernce management service provider.
    /// </summary>
    private readonly Lazy<IPreferenceManager> preferenceManager;

    /// <summary>
    /// Initializes a new instance of the <see cref="AudiogramPreferenceSupport"/> class.
    /// </summary>
    /// <param name="preferenceManager">reference to preference manager to get preferences related to audiometry</param>
    [ImportingConstructor]
    public AudiogramPreferenceSupport(Lazy<IPreferenceManager> preferenceManager)
    {
      this.preferenceManager = preferenceManager;
    }

    public double GetAudiogramScaleLines()
    {
      // The preference is stored as an integer and widened to double for the caller.
      return this.preferenceManager.Value.GetPreference<int>(GraphPreferencePaths.AudiogramScaleLinesPath);
    }
  }
}
