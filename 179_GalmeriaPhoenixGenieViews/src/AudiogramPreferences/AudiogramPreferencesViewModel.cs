/*
 * This view model edits the ABR correction spectrum preference as a one-row grid, with one column
 * per frequency. Initialize records the factory default and the initial value, then copies the
 * spectrum into a working instance. From that copy it builds the headers and cells and subscribes
 * to each cell's changes. Cell edits update the working copy and write the whole spectrum back as
 * the preference. Reset copies the factory values into the cells.
 */
using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.AudiogramPreferences
{
  [Export (new Type[]{typeof (AudiogramPreferencesViewModel)}, IsSingleton=false)]
  public class AudiogramPreferencesViewModel : ResettablePreferencePanelViewModel
  {
    readonly PreferencePath abrSpectrumPreferencePath = new PreferencePath
    {
      Category = "Audiogram",
      Element = "ABRCorrections"
    };
    // This is a working copy edited by the cells, kept apart from the arrays held in
    // InitialSettings.
    private Spectrum spectrum;

    public UICollection<HeaderViewModel> AbrColumnHeaders
    {
      get;
    } = new UICollection<HeaderViewModel> ();
    public UICollection<HeaderViewModel> AbrRowHeaders
    {
      get;
    } = new UICollection<HeaderViewModel> ();
    public UICollection<CellViewModel> AbrItems
    {
      get;
    } = new UICollection<CellViewModel> ();

    [ImportingConstructor]
    public AudiogramPreferencesViewModel (IViewModelSupport viewModelSupport, Lazy<IPreferenceManager> preferenceManager, Lazy<IPreferenceAssemblyRegistry> assemblyRegistry) : base (viewModelSupport, preferenceManager, assemblyRegistry)
    {
    }

    public int AbrMin
    {
      get => GetBackingValue<int> ();
      set => SetBackingValue (value);
    }
    public int AbrMax
    {
      get => GetBackingValue<int> ();
      set => SetBackingValue (value);
    }

    public override void Initialize ()
    {
      AbrMin = 0;
      AbrMax = 30;
      FactoryDefaultSettings[this.abrSpectrumPreferencePath] = this.PreferenceManager.GetPreferenceDefault<Spectrum> (this.abrSpectrumPreferencePath);
      // When no preference is stored, the factory default serves as the initial value.
      InitialSettings[this.abrSpectrumPreferencePath] = this.GetPreference<Spectrum> (this.abrSpectrumPreferencePath) ?? this.PreferenceManager.GetPreferenceDefault<Spectrum> (this.abrSpectrumPreferencePath);
      // The reset-to-default state is flagged when the stored spectrum differs from the factory
      // one.
      this.IsDifferentFromFactoryDefault = !AreEqual (this.FactoryDefaultSettings[this.abrSpectrumPreferencePath], this.InitialSettings[this.abrSpectrumPreferencePath]);
      var mySpectrum = (Spectrum) this.InitialSettings[this.abrSpectrumPreferencePath];
      // New arrays are filled by Array.Copy, so edits to cells never change the initial spectrum
      // used for comparison.
      this.spectrum = new Spectrum
      {
        Frequencies = new double[mySpectrum.Frequencies.Length],
        Values = new double[mySpectrum.Values.Length]
      };
      Array.Copy (mySpectrum.Frequencies, this.spectrum.Frequencies, this.spectrum.Frequencies.Length);
      Array.Copy (mySpectrum.Values, this.spectrum.Values, this.spectrum.Values.Length);
      // One column header is created per frequency, truncated to an integer, so 1000.0 becomes
      // 1000 and 1500.5 becomes 1500.
      this.spectrum.Frequencies.ForEach (frequency => AbrColumnHeaders.Add (new HeaderViewModel
      {
        Value = (int) frequency
      }));
      var abrRowHeader = new HeaderViewModel
      {
        Value = "AbrValue"
      };
      AbrRowHeaders.Add (abrRowHeader);
      // Each cell sits in row 0 and column j, where j is the header's index, and starts with
      // spectrum.Values[j].
      foreach (var columnHeader in this.AbrColumnHeaders)
      {
        var cellViewModel = new CellViewModel ()
        {
          RowId = AbrRowHeaders.IndexOf (abrRowHeader),
          ColumnId = AbrColumnHeaders.IndexOf (columnHeader),
          IsEnabled = true,
          Value = this.spectrum.Values[AbrColumnHeaders.IndexOf (columnHeader)],
          IsPreferred = true
        };
        // Subscribing lets each cell edit flow back into the working spectrum and the stored
        // preference.
        cellViewModel.PropertyChanged += OnFrequencyChanged;
        AbrItems.Add (cellViewModel);
      }
      base.Initialize ();
    }

    private void OnFrequencyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (sender is CellViewModel cell && e.PropertyName == nameof (CellViewModel.Value))
      {
        // String input is parsed as a double, and a string that fails to parse leaves the stored
        // value for that column unchanged.
        if (cell.Value is string && double.TryParse ((string) cell.Value, out var val))
          spectrum.Values[cell.ColumnId] = val;
        else if (cell.Value is double)
          spectrum.Values[cell.ColumnId] = (double) cell.Value;
      }
      // The entire working spectrum is written under the ABR path, not just the edited column.
      this.SetPreference (spectrum, abrSpectrumPreferencePath);
    }
    public override void ResetToFactoryDefault ()
    {
      // Factory values are assigned per column index into the cells, so the handler attached in
      // Initialize can copy them into the working spectrum.
      var octaveSpectrums = FactoryDefaultSettings[abrSpectrumPreferencePath] as Spectrum;
      foreach (var item in this.AbrItems)
      {
        item.Value = octaveSpectrums.Values[item.ColumnId];
      }
      base.ResetToFactoryDefault ();
    }
    public override string HelpId => "Help.52A_MenuPreferences_FittingDefaults_Audiogram";
  }
}
