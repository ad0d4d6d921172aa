namespace Galmeria.Phoenix.Configuration.FeatureToggles
{
	/// <summary>
	///     Enumeration of possible feature names.
	/// </summary>
	public enum FeatureName
	{
		/// <summary>
		/// Toggles are looked up by enum member, so renaming or removing a member breaks any
		/// configuration that names it.
		/// </summary>
		NonFlatResources,
		InverseVIR,
		AutoFitTestBoxMode,
		FlexibleAudiogramSelection,
		GenieNewFrontEnd,
		UKCAComplianceMarking,
		TelririaOneProgrammer,
		RemTurboMode,
		SpokenNotification,
		FPAInRemoteFitting,
		AudibleIndicatorsOnSEUS,
		SmartTrialSystemIntegration,
		EdumicDefaultVolumeForPediatrics,
		AppleMFI
	}
}
