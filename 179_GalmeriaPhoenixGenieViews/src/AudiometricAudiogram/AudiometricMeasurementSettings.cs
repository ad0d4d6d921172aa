/*
 * Keeps the measurement method, transducer and unit of a fitting session's corrected audiogram in
 * step with three selectable UI settings. Initialize reads every setup combination and the valid
 * setups from the clinical data manager, takes the current selection from the audiogram's left
 * side (or the right side if left is absent), builds per-method transducer and unit lookups, then
 * rebuilds the settings. Each option is a UICommand whose action changes one selection field,
 * writes the new setup to both sides through Save and, for a method or unit change, rebuilds all
 * settings. Setting changes are posted to the UI synchronization context, so they apply after the
 * calling code returns. InitialStateChanged compares the stored audiogram with the value read at
 * the last initialization.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AudiometricAudiogram
{
	public class AudiometricMeasurementSettings
	{
	    private const string MeasurementUnitFormatKey = "String.AudiometricAudiogram.Settings.MeasurementUnit.{0}";
	    private const string TransducerFormatKey = "String.AudiometricAudiogram.Settings.Transducer.{0}";
	    private const string MeasurementTypeFormatKey = "String.AudiometricAudiogram.Settings.MeasurementOption.{0}";
	    private const string AvailableOnlyWithDslMethodRationaleKey = "String.AudiometricAudiogram.Settings.AvailableOnlyWithDslRationale";

	    /// <summary>
	    /// Audiogram as read by the last Initialize; InitialStateChanged compares the current
	    /// stored audiogram against it.
	    /// </summary>
	    private Sideable<CorrectedAudiogram> initialState;
	    private readonly IUiSynchronizationContext synchronizationContext;
	    private readonly AudiometryMethod[] orderOfMethods;
	    private readonly AudiometryTransducer[] orderOfTransducers;
	    private readonly AudiometryUnit[] orderOfUnits;
	    /// <summary>
	    /// Keyed by every method found among all setup combinations; each value holds that method's
	    /// distinct transducers in first-seen order, and is never empty because a key only exists
	    /// when some setup used it.
	    /// </summary>
	    private readonly Dictionary<AudiometryMethod, AudiometryTransducer[]> methodToTransducersMapping;
	    private readonly Dictionary<AudiometryMethod, AudiometryUnit[]> methodToUnitsMapping;
	    private readonly Lazy<IProvideFittingSession> provideFittingSession;
	    private readonly Lazy<IClinicalDataManager> clientDataManager;
	    private AudiometryMethod selectedAudiometryMethod;
	    private AudiometryTransducer selectedTransducer;
	    private AudiometryUnit selectedMeasurementUnit;
	    /// <summary>
	    /// The subset of setups that may actually be chosen; it decides which transducers are
	    /// selectable and which transducer a unit change falls back to.
	    /// </summary>
	    private Audiometry[] validSetups;

	    public UICollection<MeasurementSetting> AvailableSettings { get; }

	    // The options are listed in the enums' declared order; the mappings are filled from the client data manager's setups.
	    public AudiometricMeasurementSettings(Lazy<IProvideFittingSession> provideFittingSession, Lazy<IClinicalDataManager> clientDataManager,
	        IProvideUiSynchronizationContext provideUiSynchronizationContext)
	    {
	        this.provideFittingSession = provideFittingSession;
	        this.clientDataManager = clientDataManager;
	        synchronizationContext = provideUiSynchronizationContext.SynchronizationContext;
	        orderOfMethods = (AudiometryMethod[])Enum.GetValues(typeof(AudiometryMethod));
	        // Enum.GetValues returns one entry per declared member, so members that share a value
	        // appear twice; Distinct keeps one so no transducer option is listed twice.
	        orderOfTransducers = ((AudiometryTransducer[])Enum.GetValues(typeof(AudiometryTransducer))).Distinct().ToArray();
	        orderOfUnits = (AudiometryUnit[])Enum.GetValues(typeof(AudiometryUnit));
	        methodToTransducersMapping = new Dictionary<AudiometryMethod, AudiometryTransducer[]>();
	        methodToUnitsMapping = new Dictionary<AudiometryMethod, AudiometryUnit[]>();
	        AvailableSettings = new UICollection<MeasurementSetting>();
	    }

	    public bool InitialStateChanged
	    {
	        // Re-reads the audiogram on every call, so the result reflects whatever Save has
	        // written since initialization.
	        get { return !AudiometricEqualityExtensions.AreEqual(clientDataManager.Value.GetCorrectedAudiogram(provideFittingSession.Value.SessionId), initialState); }
	    }

	    public void Initialize()
		{
            Audiometry[] setups = clientDataManager.Value.GetAllCombinationsOfAudiometrySetups(provideFittingSession.Value.SessionId);
            validSetups = clientDataManager.Value.GetValidAudiometrySetups(provideFittingSession.Value.SessionId);

            // The selection must be set and the mappings filled before UpdateMeasurements, because
            // the option builders read both.
            InitializeSeletedMeasurement();
            FillMappings(setups);
			UpdateMeasurements();
		}

	    /// <summary>
	    /// The settings are found again by Id, so the same MeasurementSetting objects in
	    /// AvailableSettings are refreshed rather than added again.
	    /// </summary>
	    public void Reinitialize()
		{
			Initialize();
		}

	    void InitializeSeletedMeasurement()
	    {
            Sideable<CorrectedAudiogram> audiogram = clientDataManager.Value.GetCorrectedAudiogram(provideFittingSession.Value.SessionId);
            initialState = audiogram;
            if (audiogram.Left != null && audiogram.Right != null)
            {
                Audiometry left = audiogram.Left.MeasurementSetup;
                Audiometry right = audiogram.Right.MeasurementSetup;
                // A mismatch is only logged; the selection below is still taken from the left
                // side.
                if (left.AudiometryMethod != right.AudiometryMethod || left.AudiometryTransducer != right.AudiometryTransducer || left.AudiometryUnit != right.AudiometryUnit)
                {
                    this.Logger<AudiometricMeasurementSettings>().Error("Corrected audiogram contains invalid measurement setup. Left and Right side setup is not in sync. Genie always set measurement methods for both sides.");
                }
            }

            // Precondition: at least one side must exist, because the next line dereferences the
            // chosen side's setup.
            CorrectedAudiogram side = (audiogram.Left ?? audiogram.Right);
            this.selectedAudiometryMethod = side.MeasurementSetup.AudiometryMethod;
            this.selectedTransducer = side.MeasurementSetup.AudiometryTransducer;
            this.selectedMeasurementUnit = side.MeasurementSetup.AudiometryUnit;
	    }

	    void UpdateMeasurements()
	    {
            MeasurementSetting measurementMethod = GetMeasurementSetting("MeasurementMethod");
	        Setup measurementMethodSetup = GetAvailableMeasurementMethods();
            UpdateMeasurementSetting(measurementMethod, measurementMethodSetup);
            // ASSR cannot be picked from the list, so while it is active the whole method setting
            // is disabled; this post is queued after the one from UpdateMeasurementSetting, so it
            // lands after the IsEnabled assignment made there.
            if(this.selectedAudiometryMethod == AudiometryMethod.Assr)
            {
                synchronizationContext.Post(delegate
                {
                    measurementMethod.IsEnabled = false;
                }, DispatcherPriority.Normal);
            }

            MeasurementSetting transducer = GetMeasurementSetting("Transducer");
	        Setup transducerSetup = GetAvailableTransducers();
            UpdateMeasurementSetting(transducer, transducerSetup);

            MeasurementSetting measurementUnit = GetMeasurementSetting("MeasurementUnit");
            Setup measurementUnitSetup = GetAvailableMeasurementUnits();
            UpdateMeasurementSetting(measurementUnit, measurementUnitSetup);
	    }

	    /// <summary>
	    /// Creates the setting on first use, so AvailableSettings ends up ordered as method,
	    /// transducer, unit from the first UpdateMeasurements call.
	    /// </summary>
	    MeasurementSetting GetMeasurementSetting(string settingName)
	    {
	        MeasurementSetting measurementSetting = AvailableSettings.FirstOrDefault(s => s.Id == settingName);
	        if (measurementSetting == null)
	        {
	            measurementSetting = new MeasurementSetting(settingName);
	            AvailableSettings.Add(measurementSetting);
	        }
	        return measurementSetting;
	    }

	    void UpdateMeasurementSetting(MeasurementSetting setting, Setup methodSetup)
	    {
	        // The Setup built now is captured and applied later on the UI thread.
	        synchronizationContext.Post(delegate
	        {
	            setting.Options = methodSetup.Options;
	            setting.SelectedOption = methodSetup.SelectedOption;
	            // A setting with one option or none is disabled; for example, a method whose
	            // setups all use one unit gives a unit setting with one option and IsEnabled
	            // false.
	            setting.IsEnabled = setting.Options.Count > 1;
	        }, DispatcherPriority.Normal);
	    }

	    Setup GetAvailableMeasurementUnits()
	    {
	        AudiometryUnit[] allAvailable;

	        var setup = new Setup();
	        var availableUnits = new UICollection<IUICommand>();
	        // A method with no unit entry yields an empty option list and a null SelectedOption.
	        if (this.methodToUnitsMapping.TryGetValue(this.selectedAudiometryMethod, out allAvailable) && allAvailable != null)
	        {
	            // Units are listed in enum order but only those mapped to the current method, so
	            // the mapping's first-seen order does not affect the display.
	            foreach (AudiometryUnit unit in orderOfUnits.Where(u => allAvailable.Contains(u)).ToList())
	            {
	                AudiometryUnit unitToSelect = unit;
	                var unitOption = new UICommand(() => SelectMeasurementUnit(unitToSelect)) 
	                {
	                    Id = "MeasurementUnit." + unit.ToString(),
                        LabelKey = String.Format(CultureInfo.InvariantCulture, MeasurementUnitFormatKey, unit)
	                };

	                availableUnits.Add(unitOption);
	                // SelectedOption stays null if the current unit is not among the listed units.
	                if (this.selectedMeasurementUnit == unitToSelect)
	                {
	                    setup.SelectedOption = unitOption;
	                }
	            }
	        }
	        setup.Options = availableUnits;
	        return setup;
	    }

	    void SelectMeasurementUnit(AudiometryUnit unit)
	    {
	        // Picking the already selected unit does nothing, so rebuilding the options cannot
	        // trigger another save.
	        if (unit != this.selectedMeasurementUnit)
	        {
	            this.selectedMeasurementUnit = unit;
	            // The current transducer is kept if it is valid for the new method and unit;
	            // otherwise the first valid one is taken, and with no valid setup at all it is
	            // left unchanged.
	            AudiometryTransducer[] validTransducers = validSetups.Where(s => s.AudiometryMethod == this.selectedAudiometryMethod && s.AudiometryUnit == unit)
	                                                                 .Select(x => x.AudiometryTransducer)
	                                                                 .ToArray();
	            if (validTransducers.Length > 0 && !validTransducers.Contains(this.selectedTransducer))
	            {
	                this.selectedTransducer = validTransducers[0];
	            }
	            Save();
	            // Rebuilt because the transducers' selectability depends on the unit.
	            UpdateMeasurements();
	        }
	    }

	    Setup GetAvailableTransducers()
		{
			var setup = new Setup();
			var availableTransducers = new UICollection<IUICommand>();

			// ASSR gets one fixed option whose can-execute check always returns false; it is
			// labelled as the ASSR module and is always the selected option.
			if (this.selectedAudiometryMethod == AudiometryMethod.Assr)
			{
				var headphone = new UICommand(() => SelectTransducer(AudiometryTransducer.Headphone), () => false)
				{
					Id = "Transducer.AssrModule",
					LabelKey = String.Format(CultureInfo.InvariantCulture, TransducerFormatKey, "AssrModule")
				};

				availableTransducers.Add(headphone);
				setup.SelectedOption = headphone;
			}
			else
			{
				AudiometryTransducer[] allAvailable;
				if (this.methodToTransducersMapping.TryGetValue(this.selectedAudiometryMethod, out allAvailable) && allAvailable != null)
				{
				    // Transducers valid for the current method and unit; mapped transducers
				    // outside this set are still listed, but cannot execute and carry the
				    // rationale key as their description.
				    var validTransducers = validSetups.Where(s => s.AudiometryMethod == this.selectedAudiometryMethod && s.AudiometryUnit == this.selectedMeasurementUnit)
                                                      .Select(x => x.AudiometryTransducer)
				                                      .ToArray();

					// Listed in enum order and filtered to the transducers mapped for the method;
					// a method with no entry gives an empty list.
					foreach (AudiometryTransducer transducer in orderOfTransducers.Where(t => allAvailable.Contains(t)).ToList())
					{
						AudiometryTransducer transducerToSelect = transducer;
                        bool isTransducerSelectable = validTransducers.Contains(transducerToSelect);

						var transducerOption = new UICommand(() => SelectTransducer(transducerToSelect), () => isTransducerSelectable)
						{
							Id = "Transducer." + transducer.ToString(),
							LabelKey = String.Format(CultureInfo.InvariantCulture, TransducerFormatKey, transducer),
						    DescriptionKey = GetToolTipForTransducer(isTransducerSelectable)
						};

						availableTransducers.Add(transducerOption);
						if (this.selectedTransducer == transducerToSelect)
						{
							setup.SelectedOption = transducerOption;
						}
					}
				}
			}

			setup.Options = availableTransducers;
			return setup;
		}

        static string GetToolTipForTransducer(bool isTransducerSelectable)
        {
            // A selectable transducer gets no description at all; only a blocked one gets the
            // rationale key.
            return isTransducerSelectable ? null : AvailableOnlyWithDslMethodRationaleKey;
        }

	    /// <summary>
	    /// Only saves: neither the method nor the unit options depend on the transducer, so no
	    /// rebuild is needed.
	    /// </summary>
	    void SelectTransducer(AudiometryTransducer transducer)
		{
			if (transducer != this.selectedTransducer)
			{
				this.selectedTransducer = transducer;
				Save();
			}
		}

	    Setup GetAvailableMeasurementMethods()
	    {
	        var setup = new Setup();

	        var availableMethods = new UICollection<IUICommand>();
	        // Method options come from the transducer mapping's keys; FillMappings adds each
	        // method to both mappings together, so the unit mapping has the same keys.
	        var mappedMethods = this.methodToTransducersMapping.Keys;

            foreach (AudiometryMethod method in orderOfMethods)
            {
                if (mappedMethods.Contains(method))
                {
                    AudiometryMethod methodToSelect = method;
                    // Because the check rejects ASSR, an ASSR option is listed and can be shown as
                    // selected but cannot be chosen from the list.
                    Func<bool> availabilityCheck = () => CanSelectMeasurementMethod(methodToSelect);
                    var methodOption = new UICommand(() => SelectMeasurementMethod(methodToSelect),  availabilityCheck)
                    {
                        Id = "MeasurementMethod." + method.ToString(),
                        LabelKey = String.Format(CultureInfo.InvariantCulture, MeasurementTypeFormatKey, method)
                    };

                    availableMethods.Add(methodOption);
                    if (this.selectedAudiometryMethod == methodToSelect)
                    {
                        setup.SelectedOption = methodOption;
                    }
                }
            }
            
            setup.Options = availableMethods;
            return setup;
	    }

	    static bool CanSelectMeasurementMethod(AudiometryMethod method)
	    {
	        return method != AudiometryMethod.Assr;
	    }

	    void SelectMeasurementMethod(AudiometryMethod method)
		{
			// Returning early avoids a save and rebuild when the current option is chosen again.
			if (method == this.selectedAudiometryMethod)
			{
				return;
			}

			this.selectedAudiometryMethod = method;
			AudiometryTransducer[] availableTransducer;
			// Unlike a unit change, this fallback uses all mapped combinations rather than
			// validSetups; since mapped arrays are never empty, FirstOrDefault returns the first
			// mapped transducer.
			if (this.methodToTransducersMapping.TryGetValue(this.selectedAudiometryMethod, out availableTransducer) && availableTransducer != null)
			{
				if (!availableTransducer.Contains(this.selectedTransducer))
				{
					selectedTransducer = availableTransducer.FirstOrDefault();
				}
			}
			else
			{
				// A method with no mapping falls back to Headphone here and to dBHL below.
				selectedTransducer = AudiometryTransducer.Headphone;
			}

		    AudiometryUnit[] availableUnits;
		    if (this.methodToUnitsMapping.TryGetValue(this.selectedAudiometryMethod, out availableUnits) && availableUnits != null)
		    {
		        if (!availableUnits.Contains(this.selectedMeasurementUnit))
		        {
		            this.selectedMeasurementUnit = availableUnits.FirstOrDefault();
		        }
		    }
		    else
            {
                this.selectedMeasurementUnit = AudiometryUnit.dBHL;
            }


			Save();
			// Rebuilt because the transducer and unit options both depend on the method.
			UpdateMeasurements();
		}

	    void Save()
	    {
	        // Re-reads the audiogram so that only the measurement setup of the stored value
	        // changes, then writes one shared Audiometry instance to each side that exists.
	        Sideable<CorrectedAudiogram> corrected = clientDataManager.Value.GetCorrectedAudiogram(provideFittingSession.Value.SessionId);
	        var setup = new Audiometry()
	                    {
	                        AudiometryMethod = this.selectedAudiometryMethod,
	                        AudiometryTransducer = this.selectedTransducer,
	                        AudiometryUnit = this.selectedMeasurementUnit
	                    };

	        if (corrected.Left != null)
	        {
	            corrected.Left.MeasurementSetup = setup;
	        }

	        if (corrected.Right != null)
	        {
	            corrected.Right.MeasurementSetup = setup;
	        }

	        clientDataManager.Value.SetCorrectedAudiogram(provideFittingSession.Value.SessionId, corrected);
	    }

	    void FillMappings(Audiometry[] availableSetup)
	    {
	        // Example: setups (M1,T1,U1), (M1,T2,U1) and (M2,T1,U2) give M1 → [T1,T2] and [U1],
	        // and M2 → [T1] and [U2].
	        foreach (AudiometryMethod audiometryMethod in availableSetup.Select(c => c.AudiometryMethod).Distinct())
	        {
	            List<AudiometryTransducer> transducer = new List<AudiometryTransducer>();
                transducer.AddRange(availableSetup.Where(c => c.AudiometryMethod == audiometryMethod).Select(x => x.AudiometryTransducer).Distinct());
	            this.methodToTransducersMapping[audiometryMethod] = transducer.ToArray();

                List<AudiometryUnit> units = new List<AudiometryUnit>();
	            units.AddRange(availableSetup.Where(c => c.AudiometryMethod == audiometryMethod).Select(x => x.AudiometryUnit).Distinct());
	            this.methodToUnitsMapping[audiometryMethod] = units.ToArray();
	        }
	    }

	    /// <summary>
	    /// Carries a builder's option list and the option matching the current selection to
	    /// UpdateMeasurementSetting.
	    /// </summary>
	    class Setup
	    {
		    public UICollection<IUICommand> Options { get; set; }

		    public IUICommand SelectedOption { get; set; }
	    }
	}
}
