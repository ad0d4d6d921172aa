/*
 * Decides whether an instrument model's hardware platform, variant properties or acoustics are
 * barred by the branding-restrictions XML that DocumentRetrieval returns for that internal
 * instrument model, and logs a warning for each hit. Each check fetches the document again, and if
 * no document comes back the check yields false. IsBrandingRestrictedInstrument runs the platform
 * check first and then the variant check on each string property. GetBrandingRestrictedPlatforms
 * lazily turns the same document into RestrictedHardwarePlatform entries. GetStyles instead reads
 * the style relations document.
 */
using Syrora.MpConfig.Composition;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Syrora.MpConfig.Extensions;
using Microsoft.Extensions.Logging;

namespace Syrora.MpConfig;

/// <summary>
/// Branding restrictions different rules that limit the instrument
/// </summary>
[Export(typeof(BrandingRestrictions), IsSingleton = true)]
public class BrandingRestrictions
{
	private readonly DocumentRetrieval documentRetrieval;
	private readonly ILoggerFactory loggerFactory;
	private ILogger? logger;

	private ILogger? Logger
	{
		// The logger is created on first use; when no factory was imported, Logger stays null and
		// the warnings are skipped through the ?. calls.
		get { return logger ??= loggerFactory?.CreateLogger<BrandingRestrictions>(); }
	}

	/// <summary>
	/// Constructor used by the configuration engine.
	/// </summary>
	[ImportingConstructor]
	public BrandingRestrictions(DocumentRetrieval documentRetrieval, [Instance(IsOptional = true)] ILoggerFactory loggerFactory)
	{
		this.documentRetrieval = documentRetrieval;
		this.loggerFactory = loggerFactory;
	}

	internal bool IsBrandingRestrictedHardwarePlatform(string internalInstrumentModel, string hardwarePlatform)
	{
		// Whole platforms are listed under Restrictions blocks whose Scope is exactly
		// "HIPC.HardwarePlatform", and several such blocks are merged. The check is true when any
		// Link equals hardwarePlatform.
		var isBrandingRestrictedHardwarePlatform = documentRetrieval.RetrieveBrandingRestrictions(internalInstrumentModel)?
			.Elements("Restrictions")
			.Where(res => res.Attribute("Scope").Value == "HIPC.HardwarePlatform")
			.Elements("Restriction")
			.Select(x => x.Attribute("Link").Value)?.Contains(hardwarePlatform) ?? false;
		if (isBrandingRestrictedHardwarePlatform)
		{
			Logger?.LogWarning($"The instrument is branding restricted. Reason: The hardware platform '{hardwarePlatform}' is branding restricted.");
		}

		return isBrandingRestrictedHardwarePlatform;
	}

	internal bool IsBrandingRestrictedVariant(string internalInstrumentModel, string hardwarePlatform, string variant)
	{
		// Variant restrictions sit in the one Restrictions block whose Scope equals the platform
		// string itself. For example, Scope "X" with a Link "V1" makes variant "V1" restricted on
		// platform "X". A missing block or document gives false.
		var isBrandingRestrictedVariant = documentRetrieval.RetrieveBrandingRestrictions(internalInstrumentModel)?
			.Elements("Restrictions")
			.SingleOrDefault(x => x.Attribute("Scope").Value == hardwarePlatform)?
			.Elements("Restriction")
			.Select(x => x.Attribute("Link").Value).Contains(variant) ?? false;
		if (isBrandingRestrictedVariant)
		{
			Logger?.LogWarning($"The instrument is branding restricted. Reason: The hardware platform property '{variant}' is branding restricted for the hardware platform '{hardwarePlatform}'");
		}

		return isBrandingRestrictedVariant;
	}


	internal bool IsBrandingRestrictedAcoustic(
		string internalInstrumentModel,
		string acoustic)
	{
		// Same lookup as the variant check, but the scope is the fixed acoustical rules name, and
		// at most one such block is expected.
		var isBrandingRestrictedAcoustic = documentRetrieval.RetrieveBrandingRestrictions(internalInstrumentModel)?
			.Elements("Restrictions")
			.SingleOrDefault(x => x.Attribute("Scope").Value == "HIPCAcousticalRulesConfiguration")?
			.Elements("Restriction")
			.Select(x => x.Attribute("Link").Value)
			.Contains(acoustic) ?? false;
		if (isBrandingRestrictedAcoustic)
		{
			Logger?.LogWarning($"The instrument is branding restricted. Reason: The acoustics '{acoustic}' is branding restricted");
		}

		return isBrandingRestrictedAcoustic;
	}


	internal bool IsBrandingRestrictedInstrument(HearingDeviceConfiguration instrument)
	{
		// A restricted platform returns at once, so no variant checks run or log.
		if (IsBrandingRestrictedHardwarePlatform(instrument.InternalInstrumentModel(), instrument.HardwarePlatform()))
		{
			return true;
		}

		// Each string-valued property is tried as a variant and other values are ignored. Any
		// stops at the first hit, so only that value is logged.
		if (instrument.Properties.Where(x =>
				x.Value is string str &&
				IsBrandingRestrictedVariant(instrument.InternalInstrumentModel(), instrument.HardwarePlatform(), str))
			.Any())
		{
			return true;
		}

		return false;
	}


	internal IEnumerable<RestrictedHardwarePlatform> GetBrandingRestrictedPlatforms(
		string internalInstrumentModel)
	{
		// This is an iterator, so the document is not fetched until the caller enumerates the
		// result.
		var restrictedPlatform = documentRetrieval.RetrieveBrandingRestrictions(internalInstrumentModel)?
			.Elements("Restrictions");

		if (restrictedPlatform is not null)
		{
			foreach (var restriction in restrictedPlatform)
			{
				string? scope = restriction.Attribute("Scope")?.Value;
				var restrictionTags = restriction
					.Elements("Restriction").Select(x => x.Attribute("Link").Value);

				// An exact platform scope yields one fully restricted entry per Link.
				if (scope == "HIPC.HardwarePlatform" )
				{
					foreach (var restrictionTag in restrictionTags)
					{
						yield return new RestrictedHardwarePlatform
									 {
										 HardwarePlatform = restrictionTag,
										 FullHardwarePlatformRestricted = true
									 };
					}
				}
				else if (scope.Contains("HIPC.HardwarePlatform."))
				{
					// Scopes containing "HIPC.HardwarePlatform." yield one entry keyed by the
					// whole scope string, holding all of its Links. For example,
					// "HIPC.HardwarePlatform.A" with L1 and L2 gives Restrictions [L1, L2]. Other
					// scopes, such as the acoustical one, produce nothing.
					yield return new RestrictedHardwarePlatform
								 {
									 HardwarePlatform = scope,
									 Restrictions = restrictionTags.ToArray()
								 };
				}
			}
		}
	}

	/// <summary>
	/// Retrieve all audiological styles the instrument can contain from the hardwarePlatform and audiologicalStyle (see GetBrandingRestrictedPlatforms)
	/// </summary>
	internal IEnumerable<Style> GetStyles(string hardwarePlatform, string audiologicalStyle) =>
		documentRetrieval
			.RetrieveStyleRelationsDocument()
			.Elements("Style")
			.Elements("AudiologicalStyle")
			.Where(audStyle => audStyle.Attribute("Id").Value == audiologicalStyle &&
							   audStyle.Elements("HardwarePlatform").Any(x => x.Attribute("Id").Value == hardwarePlatform))
			.Select(audStyle => new Style
			{
				Id = audStyle.Parent.Attribute("Id").Value,
				Uid = audStyle.Parent.Attribute("Uid").Value
			});
}
