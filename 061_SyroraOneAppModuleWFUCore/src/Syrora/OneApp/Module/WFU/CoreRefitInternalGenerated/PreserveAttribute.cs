#nullable disable

using System;

namespace Syrora.OneApp.Module.WFU.CoreRefitInternalGenerated
{
	/* This attribute is used to prevent the IL Linker trimming framework code e.g. when
	 * consuming the SDK via a NuGet package.
	 *
	 * For more details see https://learn.microsoft.com/en-us/xamarin/cross-platform/deploy-test/linker */
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface|AttributeTargets.Delegate)]
	internal sealed class PreserveAttribute : System.Attribute {
		/// <summary>
		/// Whether all members should be preserved.
		/// </summary>
		public bool AllMembers;
		/// <summary>
		/// Whether this should be considered conditionally feature dependent behavior rather than directly required by user code
		/// </summary>
		public bool Conditional;
		/// <summary>
		/// The trimmer looks for this attribute by its name, not by its type identity, which is why
		/// a private internal copy works. Without it, the Refit generated client could be removed
		/// when the app is trimmed. The public parameterless constructor lets it be applied as a
		/// plain attribute without arguments.
		/// </summary>
		public PreserveAttribute() { }
	}
}
