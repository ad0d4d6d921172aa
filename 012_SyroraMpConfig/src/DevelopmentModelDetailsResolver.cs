/*
 * Works out whether an internal instrument model, for a requested release package version, is a
 * development model, and if so adds checksums and a version read from its generic model document.
 * The generic model id is first looked up in the full portfolio document. An unknown model returns
 * the default non-development result straight away. Otherwise DevelopmentModelSupport decides, and
 * only when it answers yes is the generic model document loaded and read.
 */
using System;
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Xml.Linq;

namespace Syrora.MpConfig;

/// <summary>
/// Resolves development model details from the internal instrument model and release package version provided.
/// </summary>
[Export(typeof(DevelopmentModelDetailsResolver), IsSingleton = true)]
public class DevelopmentModelDetailsResolver
{
	private readonly ILoggerFactory loggerFactory;
	private ILogger? logger;
	private readonly DocumentRetrieval documentRetrieval;
	private readonly DevelopmentModelSupport developmentModels;

	private ILogger? Logger
	{
		// Created on first access; stays null when the optional factory was not supplied, and
		// every log call is then skipped.
		get { return logger ??= loggerFactory?.CreateLogger<DevelopmentModelDetailsResolver>(); }
	}

	/// <summary>
	/// Constructor used by the configuration engine.
	/// </summary>
	[ImportingConstructor]
	public DevelopmentModelDetailsResolver(DocumentRetrieval documentRetrieval,
		DevelopmentModelSupport developmentModels,
		[Instance(IsOptional = true)] ILoggerFactory? loggerFactory)
	{
		this.documentRetrieval = documentRetrieval;
		this.developmentModels = developmentModels;
		this.loggerFactory = loggerFactory;
	}

	/// <summary>
	/// Retrieves development model details for the internal instrument model and release package version.
	/// </summary>
	public DevelopmentModelDetails GetDevelopmentModelDetails(
		string internalInstrumentModel,
		Version releasePackageVersion)
	{
		// Returned unchanged when no generic model matches or the model is not a development
		// model.
		var developmentModelDetails = new DevelopmentModelDetails {IsDevelopmentModel = false};

		string genericModelId = GetGenericModelId(documentRetrieval, internalInstrumentModel, releasePackageVersion);
		if (genericModelId is null)
		{
			return developmentModelDetails;
		}

		// The && short-circuits, so IsDevelopmentModel is not consulted while development model
		// checks are disabled.
		developmentModelDetails.IsDevelopmentModel = developmentModels.DevelopmentModelChecksEnabled && developmentModels.IsDevelopmentModel(genericModelId, releasePackageVersion);
		if (developmentModelDetails.IsDevelopmentModel)
		{
			var genericModel = documentRetrieval.RetrieveGenericModelDocument(genericModelId, releasePackageVersion);
			// The checksums are copied only when the Checksums element exists; otherwise the
			// result keeps its default checksum values.
			var (checksumValuesAvailable, configurationPackageChecksum, esPlatformChecksum) = GetChecksumValues(genericModel);
			if (checksumValuesAvailable)
			{
				developmentModelDetails.ConfigurationPackageChecksum = configurationPackageChecksum;
				developmentModelDetails.ESPlatformChecksum = esPlatformChecksum;
			}

			// This version comes from the generic model's own metadata, so it can differ from the
			// requested one, which was matched only through MajorMinorEquals.
			string? modelReleasePackageVersion = genericModel.Element("Configuration.Metadata")
										   ?.Element("ReleasePackageVersion")
										   ?.Value;
			if (!string.IsNullOrEmpty(modelReleasePackageVersion))
			{
				developmentModelDetails.ReleasePackageVersion = new Version(modelReleasePackageVersion);
			}
		}

		return developmentModelDetails;
	}

	private static (bool ChecksumValuesAvailable, uint ConfigurationPackageChecksum, uint EsPlatformChecksum) GetChecksumValues(XElement genericModel)
	{
		var checksums = genericModel.Element("Checksums");
		if (checksums is null)
		{
			// A missing Checksums element is reported as unavailable with zeroes, and the caller
			// then ignores those zeroes.
			return (false, 0, 0);
		}

		return (true,
			uint.Parse(checksums.Element("ConfigurationPackageChecksum").Value),
			uint.Parse(checksums.Element("ESPlatformChecksum").Value));
	}

	private static string GetGenericModelId(DocumentRetrieval documentRetrieval,
											string internalInstrumentModel,
											Version releasePackageVersion)
	{
		// Picks the GenericModel that has an InternalInstrumentModel with a matching Id and a
		// ReleasePackage whose version passes MajorMinorEquals against the request.
		// SingleOrDefault expects at most one such model, and none gives a null id.
		var genericModelData = documentRetrieval.RetrieveFullPortfolioDocument()
												.Elements("GenericModel")
												.SingleOrDefault(x => x.Elements("InternalInstrumentModel")
																	   .Any(iim =>
																		   iim.Attribute("Id").Value ==
																		   internalInstrumentModel &&
																		   iim.Elements("ReleasePackage")
																			  .Any(rp =>
																				  releasePackageVersion.MajorMinorEquals(new Version(rp.Attribute("ReleasePackageVersion")
																															  .Value)))))
												?.Attribute("Id").Value;

		return genericModelData;
	}
}
