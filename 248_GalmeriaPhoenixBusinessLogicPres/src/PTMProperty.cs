namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
	/// <summary>
	/// Defines the type of how the PTM must be handled for each variation
	/// </summary>
	public enum PTMProperty
	{
		/// <summary>
		/// Value is not followed by any rule
		/// </summary>
		None,
		/// <summary>
		/// Value must be followed to be at P1 value
		/// </summary>
		FollowP1,
		/// <summary>
		/// Value must be followed to be P1 value plus one step
		/// </summary>
		FollowP1Plus1,
		/// <summary>
		/// Value must be followed to be P1 value MINUS one step
		/// </summary>
		FollowP1Minus1,
		/// <summary>
		/// Value must follow the HELP rule.
		/// </summary>
		FollowHelpRule,
		/// <summary>
		/// Value must follow Assistance rule.
		/// </summary>
		FollowAssistanceRule,
		/// <summary>
		/// Value must follow GainRelax rule.
		/// </summary>
		FollowGainRelaxRule,
		/// <summary>
		/// Value must follow TNRRule.
		/// </summary>
		FollowTNRRule,
		/// <summary>
		/// Value is inherited, rebuilded in PTM or P1.
		/// </summary>
		Inherit,
		/// <summary>
		/// Value must follow the Brightness Rule
		/// </summary>
		FollowBrightnessRule,
		/// <summary>
		/// Value must follow the Soft Gain Rule.
		/// </summary>
		FollowSoftGainRule,
		// Names callers use
		SingleValue,
		SoftGainPrescription,
}
}
